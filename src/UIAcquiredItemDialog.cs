using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Melretec.EKP
{
    /// <summary>
    /// The panel that shows an item just acquired: its icon, name and description.
    /// </summary>
    public sealed class UIAcquiredItemDialog : UIBasePanel
    {
        private static UIAcquiredItemDialog _instance;

        [SerializeField] private Image iconImage;
        [SerializeField] private TextMeshProUGUI nameText;
        [SerializeField] private TextMeshProUGUI descriptionText;

        public static UIAcquiredItemDialog Instance => _instance;

        /// <summary>
        /// A dropped item picked up anywhere while the panel lives is shown here.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            Singleton.Make(ref _instance, this);
            DroppedItem.OnItemAcquired += OnItemAcquired;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            DroppedItem.OnItemAcquired -= OnItemAcquired;
        }

        public void RefreshValues(DialogueItem item)
        {
            iconImage.sprite = item.Sprite;
            nameText.SetText(item.DisplayName);
            descriptionText.SetText(item.DisplayDescription);
        }

        private void OnItemAcquired(DialogueItem item)
        {
            RefreshValues(item);
            Show();
        }
    }
}
