/*
 * Binds the Ian action map of InputGameActions to static events, so gameplay code can subscribe to
 * OnMove, OnJump, OnInteract and OnOpenInventory without touching the Input System directly. The
 * Enable and Disable overrides switch the map on and off and add or remove the handlers. Each
 * handler raises its event, and all except the inventory handler also report the input to
 * OnAnyInput with a command tag.
 */
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace Melretec.EKP
{
    public sealed class InputIan : InputGame
    {
        /// <summary>
        /// Shared by every instance. The first Awake creates it, and OnDestroy clears it so a later
        /// instance builds a fresh one.
        /// </summary>
        private static InputGameActions _ianActions;

        public static event UnityAction<InputAction.CallbackContext> OnMove;
        public static event UnityAction<InputAction.CallbackContext> OnJump;
        public static event UnityAction<InputAction.CallbackContext> OnInteract;
        public static event UnityAction<InputAction.CallbackContext> OnOpenInventory;

        protected override void Awake()
        {
            base.Awake();
            
            if (_ianActions is null)
            {
                _ianActions = new InputGameActions();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _ianActions = null;
        }

        protected override void Enable()
        {
            base.Enable();
            
            _ianActions.Ian.Enable();
            
            // Both performed and canceled go to the same handler, so listeners see press and
            // release and must read the context's phase to tell them apart.
            _ianActions.Ian.Move.performed += MoveAction;
            _ianActions.Ian.Move.canceled += MoveAction;

            _ianActions.Ian.Interact.performed += InteractAction;
            _ianActions.Ian.Interact.canceled += InteractAction;

            _ianActions.Ian.Jump.performed += JumpAction;
            _ianActions.Ian.Jump.canceled += JumpAction;

            // Only performed is bound, so opening the inventory fires once per press and has no
            // release callback.
            _ianActions.Ian.OpenInventory.performed += OpenInventoryAction;
        }

        protected override void Disable()
        {
            base.Disable();
            
            // The map is disabled before the handlers are removed, which is the reverse of the
            // order InputMecha uses.
            _ianActions.Ian.Disable();
            _ianActions.Ian.Move.performed -= MoveAction;
            _ianActions.Ian.Move.canceled -= MoveAction;

            _ianActions.Ian.Interact.performed -= InteractAction;
            _ianActions.Ian.Interact.canceled -= InteractAction;

            _ianActions.Ian.Jump.performed -= JumpAction;
            _ianActions.Ian.Jump.canceled -= JumpAction;

            _ianActions.Ian.OpenInventory.performed -= OpenInventoryAction;
        }

        private void MoveAction(InputAction.CallbackContext context)
        {
            OnMove?.Invoke(context);
            OnAnyInput(context, InputCommand.Move);
        }

        private void JumpAction(InputAction.CallbackContext context)
        {
            OnJump?.Invoke(context);
            OnAnyInput(context, InputCommand.Jump);
        }

        private void InteractAction(InputAction.CallbackContext context)
        {
            OnInteract?.Invoke(context);
            OnAnyInput(context, InputCommand.Interact);
        }

        private void OpenInventoryAction(InputAction.CallbackContext context)
        {
            // This handler does not report to OnAnyInput.
            OnOpenInventory?.Invoke(context);
        }
    }
}
