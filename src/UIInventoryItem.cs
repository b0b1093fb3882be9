/*
 * Binds one inventory entry to a clickable row. SetItem stores the item and copies its sprite and
 * display name into the icon and label. Click listeners are added or cleared through thin wrappers
 * over the button, and Show and Hide record the panel's visibility in Visible after the base panel
 * call.
 */
namespace Melretec.EKP
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;
    using TMPro;

    public sealed class UIInventoryItem : UIBasePanel
    {
        [SerializeField]
        private Button button;
        [SerializeField]
        private Image iconImage;
        [SerializeField]
        private TextMeshProUGUI nameText;

        public bool Visible { get; private set; }
        public DialogueItem Item { get; private set; }

        public void SetItem(DialogueItem item)
        {
            Item = item;
            
            // A null or destroyed item is still stored in Item, but the icon and label keep
            // whatever the previous item set.
            if (!item) return;

            iconImage.sprite = item.Sprite;
            
            nameText.SetText(item.DisplayName);
        }

        public void AddListener(UnityAction call) => button.onClick.AddListener(call);

        public void RemoveAllListeners() => button.onClick.RemoveAllListeners();
        
        public override void Show() 
        { 
            base.Show();

            Visible = true;
        }

        public override void Hide() 
        { 
            base.Hide();

            Visible = false;
        }
    }
}
