/*
 * A pickup that, on Interact, adds its dialogue item to the save data, writes the save, hides its
 * container and disables its trigger. It then raises the static item-acquired event and the
 * instance's OnAcquire event. Start hides the pickup at once if the save already holds the item,
 * so a collected item stays gone. The hint methods only forward to UnityEvents.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Melretec.EKP
{
    [RequireComponent(typeof(BoxCollider2D))]
    public sealed class DroppedItem : MonoBehaviour, IInteractable, IHasTransform, IUnityObject
    {
        [SerializeField] private GameObject container;
        [SerializeField] private DialogueItem dialogueItem;
        [SerializeField] private UnityEvent onAcquire;
        [SerializeField] private UnityEvent onShowHint;
        [SerializeField] private UnityEvent onHideHint;

        /// <summary>
        /// Static, so each listener hears pickups from every DroppedItem and has to unsubscribe
        /// itself.
        /// </summary>
        public static event UnityAction<DialogueItem> OnItemAcquired;

        private BoxCollider2D _collider;

        public event UnityAction OnAcquire
        {
            add => onAcquire.AddListener(value);
            remove => onAcquire.RemoveListener(value);
        }

        public DialogueItem DialogueItem => dialogueItem;
        public Transform Transform => transform;
        public Object Object => this;

        private void Awake()
        {
            _collider = GetComponent<BoxCollider2D>();
            // Forced to a trigger, so the collider reports overlaps without blocking movement.
            _collider.isTrigger = true;
        }

        private void Start()
        {
            if (!SaveManager.SaveData.HasItem(dialogueItem)) return;
            _collider.enabled = false;
            container.SetActive(false);
        }

        public void Interact()
        {
            // If the item is already owned, a repeated Interact does nothing.
            if (SaveManager.SaveData.HasItem(dialogueItem)) return;

            SaveManager.SaveData.AddItem(dialogueItem);
            SaveManager.WriteSaveData();

            _collider.enabled = false;
            container.SetActive(false);

            // The static event fires before the instance event.
            OnItemAcquired?.Invoke(dialogueItem);
            onAcquire?.Invoke();
        }

        public void ShowHint() => onShowHint?.Invoke();
        public void HideHint() => onHideHint?.Invoke();

        /// <summary>
        /// Unity's bool conversion returns false once this component has been destroyed, even
        /// though the C# reference still exists.
        /// </summary>
        public bool Exists() => this;
    }
}
