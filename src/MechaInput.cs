/*
 * Collects the mecha's player input from the static InputMecha events into held-button flags, a
 * dead-zone snapped direction, a cursor position and a short-lived queue of pressed commands.
 * Handlers are subscribed in OnEnable and removed in OnDisable, which also empties the queue and
 * clears the flags it lists. Each press enqueues its command and starts a coroutine that drops the
 * front command after dequeueTime, so a press stays readable only briefly. Consumers read the
 * front with TryPeekCommand and remove it with DequeueCommand.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Melretec.EKP
{
    public sealed class MechaInput : MonoBehaviour
    {
        /// <summary>
        /// Stick value per axis that must be exceeded before that axis counts as pressed.
        /// </summary>
        [SerializeField] private float deadZone;
        /// <summary>
        /// Seconds after each enqueue before its timer removes the front entry.
        /// </summary>
        [SerializeField] private float dequeueTime;
        [SerializeField] private float shieldParryTime;
        [SerializeField] private MechaAbilities abilities;

        private float _shieldLastTimePressed = 0f;
        private Queue<InputCommand> _buffer;

        /// <summary>
        /// True for shieldParryTime seconds after _shieldLastTimePressed. Pressed at 10.0 with a
        /// 0.2 window, it stays true while Time.time is below 10.2.
        /// </summary>
        public bool ShieldParry => _shieldLastTimePressed + shieldParryTime > Time.time;

        public Vector2 PreviousDirection { get; private set; }
        public Vector2 RawDirection { get; private set; }
        public Vector2 CursorPosition { get; private set; }
        public Vector2 Direction { get; private set; }
        public bool HoldingDash { get; private set; }
        public bool HoldingDodge { get; private set; }
        public bool HoldingGuard { get; private set; }
        public bool HoldingJump { get; private set; }
        public bool HoldingLock { get; private set; }
        public bool HoldingMelee { get; private set; }
        public bool HoldingShoot { get; private set; }
        public bool HoldingMissiles { get; private set; }

        public bool TryPeekCommand(out InputCommand command)
        {
            if (_buffer.Count > 0)
            {
                command = _buffer.Peek();
                return true;
            }

            command = InputCommand.None;
            return false;
        }

        /// <summary>
        /// Queue.Dequeue throws on an empty queue, so call this only after TryPeekCommand returned
        /// true.
        /// </summary>
        public void DequeueCommand()
        {
            _buffer.Dequeue();
        }

        /// <summary>
        /// Every press schedules its own timed removal.
        /// </summary>
        private void EnqueueCommand(InputCommand command)
        {
            _buffer.Enqueue(command);
            StartCoroutine(DequeueTimerEnumerator());
        }

        private void EvaluateAbility(MechaAbility ability, InputAction.CallbackContext context)
        {
            if (!ability.Unlocked)
                return;
            var command = ability.InputCommand;
            switch (command)
            {
                case InputCommand.Melee:
                    HoldingMelee = context.performed;
                    break;
                case InputCommand.Dash:
                    HoldingDash = context.performed;
                    break;
                case InputCommand.Shoot:
                    HoldingShoot = context.performed;
                    break;
                case InputCommand.Guard:
                    HoldingGuard = context.performed;
                    if (!HoldingLock && context.performed)
                    {
                        _shieldLastTimePressed = Time.time;
                    }
                    break;
            }

            if (context.performed)
                EnqueueCommand(command);
        }

        private void OnEquippableA(InputAction.CallbackContext context)
        {
            EvaluateAbility(abilities.AbilityA, context);
        }

        private void OnEquippableB(InputAction.CallbackContext context)
        {
            EvaluateAbility(abilities.AbilityB, context);
        }

        private void OnEquippableC(InputAction.CallbackContext context)
        {
            EvaluateAbility(abilities.AbilityC, context);
        }

        private void Awake()
        {
            // The buffer exists from Awake, which Unity runs before OnEnable, so handlers and
            // OnDisable can use it.
            _buffer = new Queue<InputCommand>();
            PreviousDirection = Direction = Vector2.zero;
            CursorPosition = Vector2.up * 3000;
        }

        private void OnEnable()
        {
            InputMecha.OnMove += OnMove;
            InputMecha.OnJump += OnJump;
            InputMecha.OnMelee += OnMelee;
            InputMecha.OnShoot += OnShoot;
            InputMecha.OnDash += OnDash;
            InputMecha.OnDodge += OnDodge;
            InputMecha.OnGuard += OnGuard;
            InputMecha.OnMissiles += OnMissiles;
            
            InputMecha.OnLock += OnLock;
            InputMecha.OnLook += OnLook;
            InputMecha.OnCursor += OnCursor;
        }

        private void OnDisable()
        {
            // Buffered commands and the listed held flags are dropped on disable, so presses made
            // before disabling are not reported afterwards.
            _buffer.Clear();

            RawDirection = Direction = Vector2.zero;
            HoldingJump = false;
            HoldingMelee = false;
            HoldingShoot = false;
            HoldingDash = false;
            HoldingGuard = false;
            HoldingMissiles = false;
            HoldingLock = false;

            InputMecha.OnMove -= OnMove;
            InputMecha.OnJump -= OnJump;
            InputMecha.OnMelee -= OnMelee;
            InputMecha.OnShoot -= OnShoot;
            InputMecha.OnDash -= OnDash;
            InputMecha.OnDodge -= OnDodge;
            InputMecha.OnGuard -= OnGuard;
            InputMecha.OnMissiles -= OnMissiles;
            
            InputMecha.OnLock -= OnLock;
            InputMecha.OnLook -= OnLook;
            InputMecha.OnCursor -= OnCursor;
        }

        private void OnMove(InputAction.CallbackContext context)
        {
            RawDirection = context.ReadValue<Vector2>();

            var x = RawDirection.x;
            var y = RawDirection.y;

            // Each axis snaps to -1, 0 or 1. With deadZone 0.5, a raw (0.3, -0.8) becomes (0, -1).
            Direction = new Vector2
            {
                x = Mathf.Abs(x) > deadZone ? Mathf.Sign(x) : 0,
                y = Mathf.Abs(y) > deadZone ? Mathf.Sign(y) : 0
            };

            // PreviousDirection keeps the last non-zero direction, so it survives the stick
            // returning to centre.
            if (Direction != Vector2.zero)
                PreviousDirection = Direction;
        }

        private void OnCursor(InputAction.CallbackContext context)
        {
            CursorPosition = context.ReadValue<Vector2>();
        }

        private void OnJump(InputAction.CallbackContext context)
        {
            // Each button handler enqueues on the performed callback and sets its Holding flag
            // from context.performed. A release callback therefore clears the flag without
            // enqueuing.
            if (context.performed)
                EnqueueCommand(InputCommand.Jump);
            HoldingJump = context.performed;
        }

        private void OnMelee(InputAction.CallbackContext context)
        {
            if (context.performed)
                EnqueueCommand(InputCommand.Melee);
            HoldingMelee = context.performed;
        }

        private void OnShoot(InputAction.CallbackContext context)
        {
            if (context.performed)
                EnqueueCommand(InputCommand.Shoot);
            HoldingShoot = context.performed;
        }

        private void OnDash(InputAction.CallbackContext context)
        {
            if (context.performed)
                EnqueueCommand(InputCommand.Dash);
            HoldingDash = context.performed;
        }

        private void OnDodge(InputAction.CallbackContext context)
        {
            if (context.performed)
                EnqueueCommand(InputCommand.Dodge);
            HoldingDodge = context.performed;
        }

        private void OnGuard(InputAction.CallbackContext context)
        {
            if (context.performed)
                EnqueueCommand(InputCommand.Guard);
            HoldingGuard = context.performed;
        }

        private void OnMissiles(InputAction.CallbackContext context)
        {
            if (context.performed)
                EnqueueCommand(InputCommand.Missiles);
            HoldingMissiles = context.performed;
        }

        private void OnLock(InputAction.CallbackContext context)
        {
            HoldingLock = context.performed;
        }

        private void OnLook(InputAction.CallbackContext context)
        {
        }
        
        /// <summary>
        /// The Count check keeps the timer from throwing when the queue was already emptied by
        /// DequeueCommand or OnDisable. The timer removes whatever command is at the front at that
        /// moment.
        /// </summary>
        private IEnumerator DequeueTimerEnumerator()
        {
            yield return new WaitForSeconds(dequeueTime);

            if (_buffer.Count > 0)
                _buffer.Dequeue();
        }
    }
}
