/*
 * Turns EventSystem pointer and selection callbacks on a UI object into UnityEvents and C# events.
 * Each public event adds or removes listeners on the matching serialized UnityEvent, so inspector
 * bindings and code subscribers fire together. Pointer enter selects this object and pointer exit
 * clears the selection. Selection records the object in UIManager.LastSelectedObject. Submit and
 * pointer click both report the Button's interactable state to UIManager.Submit, then raise
 * onSubmit.
 */
namespace Melretec.EKP
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using UnityEngine.Events;

    public sealed class UISelectableHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler, ISubmitHandler, IPointerClickHandler
    {
        [SerializeField]
        private UnityEvent onPointerEnter;
        [SerializeField]
        private UnityEvent onPointerExit;
        [SerializeField]
        private UnityEvent onSelect;
        [SerializeField]
        private UnityEvent onDeselect;
        [SerializeField]
        private UnityEvent onSubmit;

        /// <summary>
        /// The event accessors forward to the serialized UnityEvents, so code subscribers are
        /// stored alongside the listeners set in the inspector.
        /// </summary>
        public event UnityAction OnPointerEntered
        {
            add => onPointerEnter.AddListener(value);
            remove => onPointerEnter.RemoveListener(value);
        }

        public event UnityAction OnPointerExited
        {
            add => onPointerExit.AddListener(value);
            remove => onPointerExit.RemoveListener(value);
        }

        public event UnityAction OnSelected
        {
            add => onSelect.AddListener(value);
            remove => onSelect.RemoveListener(value);
        }

        public event UnityAction OnDeselected
        {
            add => onDeselect.AddListener(value);
            remove => onDeselect.RemoveListener(value);
        }

        public event UnityAction OnSubmitted
        {
            add => onSubmit.AddListener(value);
            remove => onSubmit.RemoveListener(value);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Setting selectedObject on the event data changes the EventSystem's selection.
            // Hovering therefore selects this object and its OnSelect runs.
            eventData.selectedObject = gameObject;

            onPointerEnter?.Invoke();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Clearing the selection on exit deselects this object, so its OnDeselect runs.
            eventData.selectedObject = null;

            onPointerExit?.Invoke();
        }

        public void OnSelect(BaseEventData eventData)
        {
            UIManager.LastSelectedObject = gameObject;

            onSelect?.Invoke();
        }

        public void OnDeselect(BaseEventData eventData) => onDeselect?.Invoke();

        public void OnSubmit(BaseEventData eventData)
        {
            // A Button component on the same object is required here. onSubmit fires whether or
            // not the button is interactable; only UIManager.Submit is given the state.
            UIManager.Submit(GetComponent<Button>().interactable);

            onSubmit?.Invoke();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A mouse click takes the same path as a keyboard or gamepad submit.
            UIManager.Submit(GetComponent<Button>().interactable);

            onSubmit?.Invoke();
        }
    }
}
