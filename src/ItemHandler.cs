/*
 * Gives the player an item and shows the acquired-item dialog. When AddItem returns true, it hides
 * any active dialogue, sets the game state to Menu and shows the dialog. After the dialog finishes
 * hiding, it shows the dialogue again.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class ItemHandler : MonoBehaviour
    {
        [SerializeField] private DialogueItem item;

        public void AcquireItem()
        {
            // Nothing happens when AddItem returns false.
            if (SaveManager.SaveData.AddItem(item))
            {
                if (DialogueManager.Instance.DialogueActive) DialogueManager.Instance.Hide();

                GameManager.Instance.CurrentState = GameState.Menu;
                UIAcquiredItemDialog.Instance.RefreshValues(item);
                UIAcquiredItemDialog.Instance.Show();
                // The handler is static and removes itself, so each acquisition runs it once.
                UIAcquiredItemDialog.Instance.OnHideEnded += OnUIHide;
            }
        }

        private static void OnUIHide()
        {
            UIAcquiredItemDialog.Instance.OnHideEnded -= OnUIHide;
            // The game state set to Menu above is not changed here.
            if (DialogueManager.Instance.DialogueActive) DialogueManager.Instance.Show();
        }
    }
}
