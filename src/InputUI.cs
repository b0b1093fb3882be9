/*
 * Turns the UI map's Next and CloseMenu presses into static events that any listener can subscribe
 * to without holding an instance. Awake creates one action copy that every InputUI shares. Enable
 * switches the UI map on and hooks the handlers, and Disable undoes both in reverse order.
 */
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace Melretec.EKP
{
    /// <summary>
    /// The menus' controls in their own action map: advancing a dialogue and closing a menu.
    /// </summary>
    public sealed class InputUI : InputGame
    {
        /// <summary>
        /// Static, so it is created once by the first Awake and reused by every InputUI.
        /// </summary>
        private static InputGameActions _uiActions;

        /// <summary>
        /// Raised on performed, once per press.
        /// </summary>
        public static event UnityAction<InputAction.CallbackContext> OnNextPerformed;
        /// <summary>
        /// Raised on CloseMenu's performed callback.
        /// </summary>
        public static event UnityAction<InputAction.CallbackContext> OnCloseMenuPerformed;

        protected override void Awake()
        {
            base.Awake();

            if (_uiActions is null)
            {
                _uiActions = new InputGameActions();
            }
        }

        protected override void Enable()
        {
            base.Enable();

            // Relies on Awake having created _uiActions first.
            _uiActions.UI.Enable();

            _uiActions.UI.Next.performed += NextAction;
            _uiActions.UI.CloseMenu.performed += CloseMenuAction;
        }

        protected override void Disable()
        {
            base.Disable();

            _uiActions.UI.Next.performed -= NextAction;
            _uiActions.UI.CloseMenu.performed -= CloseMenuAction;
            _uiActions.UI.Disable();
        }

        /// <summary>
        /// Passes the callback context on unchanged; with no subscribers nothing happens.
        /// </summary>
        private static void NextAction(InputAction.CallbackContext context) => OnNextPerformed?.Invoke(context);

        private static void CloseMenuAction(InputAction.CallbackContext context) => OnCloseMenuPerformed?.Invoke(context);
    }
}
