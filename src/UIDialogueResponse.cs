/*
 * Drives one dialogue response button. It sets the label, replaces the click handler so the button
 * holds only the latest action, and tints the deselected look.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Melretec.EKP
{
    public sealed class UIDialogueResponse : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI text;
        [SerializeField] private Button button;
        [SerializeField] private UISelectableStyler styler;

        public void SetColor(Color color)
        {
            // The second colour is the given colour passed through ColorResolver.DarkenColor with
            // 0.35.
            styler.OverrideDeselectedColors(color, ColorResolver.DarkenColor(color, 0.35f));
        }

        public void SetText(string value)
        {
            text.SetText(value);
        }

        public void SetListener(UnityAction action)
        {
            // Clearing first keeps a reused button from also firing the action of an earlier node.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(action);
        }
    }
}
