/*
 * Binds the Mecha action map of InputGameActions to eleven static events covering movement,
 * combat, lock-on, look and cursor input. For every action, both performed and canceled are routed
 * to a static handler that raises the matching event and then calls OnAnyInput with the
 * corresponding command. The Enable and Disable overrides attach and detach these handlers
 * together with enabling and disabling the map.
 */
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace Melretec.EKP
{
    public sealed class InputMecha : InputGame
    {
        /// <summary>
        /// The first Awake creates this, and nothing in this class resets it, so it is reused by
        /// later instances.
        /// </summary>
        private static InputGameActions _mechaActions;

        public static event UnityAction<InputAction.CallbackContext> OnMove;
        public static event UnityAction<InputAction.CallbackContext> OnJump;
        public static event UnityAction<InputAction.CallbackContext> OnMelee;
        public static event UnityAction<InputAction.CallbackContext> OnShoot;
        public static event UnityAction<InputAction.CallbackContext> OnDash;
        public static event UnityAction<InputAction.CallbackContext> OnDodge;
        public static event UnityAction<InputAction.CallbackContext> OnGuard;
        public static event UnityAction<InputAction.CallbackContext> OnMissiles;
        public static event UnityAction<InputAction.CallbackContext> OnLock;
        public static event UnityAction<InputAction.CallbackContext> OnLook;
        public static event UnityAction<InputAction.CallbackContext> OnCursor;
        
        protected override void Awake()
        {
            base.Awake();
            
            if (_mechaActions is null)
            {
                _mechaActions = new InputGameActions();
            }
        }

        protected override void Enable()
        {
            base.Enable();
            
            // The map is enabled before handlers are attached. Disable reverses the order by
            // removing handlers first and disabling the map last.
            _mechaActions.Mecha.Enable();
			
            // The handlers are static, so two enabled instances would add the same delegate twice
            // and each event would fire twice per input. Each -= removes only one copy.
            _mechaActions.Mecha.Move.performed += MoveAction;
            _mechaActions.Mecha.Move.canceled += MoveAction;

            _mechaActions.Mecha.Jump.performed += JumpAction;
            _mechaActions.Mecha.Jump.canceled += JumpAction;
            
            _mechaActions.Mecha.Melee.performed += MeleeAction;
            _mechaActions.Mecha.Melee.canceled += MeleeAction;

            _mechaActions.Mecha.Shoot.performed += ShootAction;
            _mechaActions.Mecha.Shoot.canceled += ShootAction;

            _mechaActions.Mecha.Dash.performed += DashAction;
            _mechaActions.Mecha.Dash.canceled += DashAction;
            
            _mechaActions.Mecha.Dodge.performed += DodgeAction;
            _mechaActions.Mecha.Dodge.canceled += DodgeAction;

            _mechaActions.Mecha.Guard.performed += GuardAction;
            _mechaActions.Mecha.Guard.canceled += GuardAction;

            _mechaActions.Mecha.Missiles.performed += MissilesAction;
            _mechaActions.Mecha.Missiles.canceled += MissilesAction;

            _mechaActions.Mecha.Lock.performed += LockAction;
            _mechaActions.Mecha.Lock.canceled += LockAction;

            // Canceled is routed here too, so listeners get a final callback when the input ends
            // and can reset any stored values.
            _mechaActions.Mecha.Look.performed += LookAction;
            _mechaActions.Mecha.Look.canceled += LookAction;
        
            _mechaActions.Mecha.Cursor.performed += CursorAction;
            _mechaActions.Mecha.Cursor.canceled += CursorAction;
        }

        protected override void Disable()
        {
            base.Disable();
            
            _mechaActions.Mecha.Move.performed -= MoveAction;
            _mechaActions.Mecha.Move.canceled -= MoveAction;
			
            _mechaActions.Mecha.Jump.performed -= JumpAction;
            _mechaActions.Mecha.Jump.canceled -= JumpAction;
            
            _mechaActions.Mecha.Melee.performed -= MeleeAction;
            _mechaActions.Mecha.Melee.canceled -= MeleeAction;

            _mechaActions.Mecha.Shoot.performed -= ShootAction;
            _mechaActions.Mecha.Shoot.canceled -= ShootAction;

            _mechaActions.Mecha.Dash.performed -= DashAction;
            _mechaActions.Mecha.Dash.canceled -= DashAction;
            
            _mechaActions.Mecha.Dodge.performed -= DodgeAction;
            _mechaActions.Mecha.Dodge.canceled -= DodgeAction;

            _mechaActions.Mecha.Guard.performed -= GuardAction;
            _mechaActions.Mecha.Guard.canceled -= GuardAction;

            _mechaActions.Mecha.Missiles.performed -= MissilesAction;
            _mechaActions.Mecha.Missiles.canceled -= MissilesAction;

            _mechaActions.Mecha.Lock.performed -= LockAction;
            _mechaActions.Mecha.Lock.canceled -= LockAction;
            
            _mechaActions.Mecha.Look.performed -= LookAction;
            _mechaActions.Mecha.Look.canceled -= LookAction;

            _mechaActions.Mecha.Cursor.performed -= CursorAction;
            _mechaActions.Mecha.Cursor.canceled -= CursorAction;

            // Disabling after unsubscribing means canceled callbacks raised while the map shuts
            // down do not reach these handlers.
            _mechaActions.Mecha.Disable();
        }
        
        /// <summary>
        /// The event is raised before OnAnyInput, so direct subscribers run first. Every handler
        /// below follows the same order.
        /// </summary>
        private static void MoveAction(InputAction.CallbackContext context)
        {
            OnMove?.Invoke(context);
            OnAnyInput(context, InputCommand.Move);
        }        

        private static void CursorAction(InputAction.CallbackContext context)
        {
            OnCursor?.Invoke(context);
            OnAnyInput(context, InputCommand.Cursor);
        }

        private static void JumpAction(InputAction.CallbackContext context)
        {
            OnJump?.Invoke(context);
            OnAnyInput(context, InputCommand.Jump);
        }

        private static void MeleeAction(InputAction.CallbackContext context)
        {
            OnMelee?.Invoke(context);
            OnAnyInput(context, InputCommand.Melee);
        }

        private static void ShootAction(InputAction.CallbackContext context)
        {
            OnShoot?.Invoke(context);
            OnAnyInput(context, InputCommand.Shoot);
        }

        private static void DashAction(InputAction.CallbackContext context)
        {
            OnDash?.Invoke(context);
            OnAnyInput(context, InputCommand.Dash);
        }

        private static void DodgeAction(InputAction.CallbackContext context)
        {
            OnDodge?.Invoke(context);
            OnAnyInput(context, InputCommand.Dodge);
        }

        private static void GuardAction(InputAction.CallbackContext context)
        {
            OnGuard?.Invoke(context);
            OnAnyInput(context, InputCommand.Guard);
        }

        private static void MissilesAction(InputAction.CallbackContext context)
        {
            OnMissiles?.Invoke(context);
            OnAnyInput(context, InputCommand.Missiles);
        }

        private static void LockAction(InputAction.CallbackContext context)
        {
            OnLock?.Invoke(context);     
            OnAnyInput(context, InputCommand.Lock);
        }

        private static void LookAction(InputAction.CallbackContext context)
        {
            OnLook?.Invoke(context);
            OnAnyInput(context, InputCommand.Look);
        }
    }
}
