using UnityEngine.InputSystem;
using UnityEngine;
using Sirenix.OdinInspector;
namespace Melretec.EKP
{
    /// <summary>
    /// The class handling the player's input.
    /// </summary>
    public sealed class IanInput : MonoBehaviour 
    {
        /// <summary>
        /// The controller that manages the player
        /// </summary>
        [SerializeField] private IanController controller;
		/// <summary>
		/// The jump buffering time
		/// </summary>
        [SerializeField, Unit(Units.Second)] private float jumpBuffer;
        /// <summary>
        /// The dead zone needed for swithing states
        /// </summary>
        [SerializeField] private float deadZone = 0.125f;
		/// <summary>
		/// The intended player direction
		/// </summary>
        public Vector2 Direction { get; private set; }
		/// <summary>
		/// Check if the player is pressing the jump buttons or has jumped in the buffering period
		/// </summary>
        public bool PressingJump => _pressingJump || (_lastPressedJump != 0f && _lastPressedJump + jumpBuffer > Time.time);
		/// <summary>
		/// The maximum buffer time to enter a door after holding interact
		/// </summary>
        [SerializeField, Unit(Units.Second)] private float maxDoorInteractionBuffer;
		/// <summary>
		/// Checks if the player is trying to interact with a door by holding up
		/// </summary>
        public bool InteractingDoor => _startedPressingUp + maxDoorInteractionBuffer > Time.time && _startedPressingUp != 0f;
		/// <summary>
		/// Checks if the player wants to use a thin platform
		/// </summary>
        public bool HoldingFallPlatform => PressingJump && Direction.y < -deadZone;
		/// <summary>
		/// Checks if the player is pressing the interact input
		/// </summary>
        public bool Interacting { get; private set; }
		/// <summary>
		/// The last non-zero direction the player was pressing
		/// </summary>
        public Vector2 LastDirection => _lastDirection;
        /// <summary>
        /// The internal variable with all the stats of the player
        /// </summary>
        private IanStats _stats;
        /// <summary>
        /// The internal time player pressed up to keep track of the time being pressed
        /// </summary>
        private float _startedPressingUp;
        /// <summary>
        /// Checks if the player has stopped pressing up
        /// </summary>
        private bool _stopedPressingUp = true;
        /// <summary>
        /// The internal counter of the last time player pressed jump to keep track of the jump buffering
        /// </summary>
        private float _lastPressedJump;
        /// <summary>
        /// Checks if the player is currently pressing jump until he releases
        /// </summary>
        private bool _pressingJump;
        /// <summary>
        /// The internal last direction the player was pressing
        /// </summary>
        private Vector2 _lastDirection;

        /// <summary>
        /// The stats are read on enable, so the controller's stats must already be set by then.
        /// Every subscription here has a matching unsubscribe in OnDisable, so a re-enable never
        /// adds a second handler.
        /// </summary>
        private void OnEnable()
        {
            _stats = controller.Stats;
            InputIan.OnMove += OnMoveEvent;
            InputIan.OnJump += OnJumpEvent;
            InputIan.OnInteract += OnInteractEvent;

        }
        private void OnDisable()
        {
            InputIan.OnMove -= OnMoveEvent;
            InputIan.OnJump -= OnJumpEvent;
            InputIan.OnInteract -= OnInteractEvent;
        }
        /// <summary>
        /// Sets the interacting variable to false
        /// </summary>
        public void Interacted() => Interacting = false;
        /// <summary>
        /// Sets the jump variables to the starting point
        /// </summary>
        public void Jumped()
        {
            _pressingJump = false;
            _lastPressedJump = 0f;
        }
        /// <summary>
        /// Sets the interating with door variable to the starting point
        /// </summary>
        public void InteractedWithDoor() => _startedPressingUp = 0f;
        /// <summary>
        /// Triggers when the player uses the input movement.
        /// </summary>
        /// <param name="context"> Context provided by the input</param>
        private void OnMoveEvent(InputAction.CallbackContext context)
        {
            // The direction is stored before it is overwritten, so LastDirection keeps the
            // previous non-zero input.
            _lastDirection = Direction == Vector2.zero ? _lastDirection : Direction;
            if (context.canceled)
            {
                // Releasing the move input arms the up-press detection, so only a fresh press
                // counts as a door interaction.
                _stopedPressingUp = true;
                Direction = Vector2.zero;
                return;
            }
            Direction = context.ReadValue<Vector2>();
            // Holding up continuously never re-arms this, so it does not restart the door timer.
            if(_stopedPressingUp && Direction.y > deadZone)
            {
                _stopedPressingUp = false;
                _startedPressingUp = Time.time;
            }
            
        }
        /// <summary>
        /// Triggers when the player uses the jump input.
        /// </summary>
        /// <param name="context"> Context provided by the input</param>
        private void OnJumpEvent(InputAction.CallbackContext context)
        {
            // Without the bionic leg, jump input is ignored entirely and no buffer is recorded.
            if(!_stats.HasBionicLeg) return;
            _pressingJump = context.performed;
            // A release clears only the held flag; the buffered press time stays in place until
            // Jumped clears it or it expires.
            if(context.canceled) return;
            // For example, with a 0.1 s buffer, a press at 3.00 s still counts as a jump until
            // 3.10 s.
            _lastPressedJump = Time.time;
		}
        /// <summary>
        /// Triggers when the player uses the interact input.
        /// </summary>
        /// <param name="context"> Context provided by the input</param>
        private void OnInteractEvent(InputAction.CallbackContext context)
        {
            Interacting = context.performed;
        }

        /// <summary>
        /// Sets all variables to the starting position
        /// </summary>
        public void ResetInput()
        {
            Direction = Vector2.zero;
            _lastDirection = Vector2.zero;
            _pressingJump = false;
            _lastPressedJump = 0f;
            Interacting = false;
            _startedPressingUp = 0f;
            _stopedPressingUp = false;
        }
    }
}
