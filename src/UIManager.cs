using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Melretec.EKP
{
    /// <summary>
    /// The UI's selection and submit, shared by panels, selectables, the selector and UI sounds.
    /// </summary>
    public static class UIManager
    {
        private static GameObject _lastSelectedObject;

        /// <summary>
        /// Raised when a selectable is selected, with its object.
        /// </summary>
        public static event UnityAction<GameObject> OnSelectedChanged;

        /// <summary>
        /// Raised on each submit or click, with whether the control was interactable.
        /// </summary>
        public static event UnityAction<bool> OnSubmit;

        /// <summary>
        /// The EventSystem's selected object. Setting it selects the object, or clears the
        /// selection with null.
        /// </summary>
        public static GameObject CurrentSelectedObject
        {
            get => EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
            set
            {
                if (EventSystem.current) EventSystem.current.SetSelectedGameObject(value);
            }
        }

        /// <summary>
        /// The last selectable that was selected; it stays when the selection is cleared.
        /// </summary>
        public static GameObject LastSelectedObject
        {
            get => _lastSelectedObject;
            set
            {
                _lastSelectedObject = value;
                OnSelectedChanged?.Invoke(value);
            }
        }

        public static void Submit(bool success) => OnSubmit?.Invoke(success);
    }
}
