using UnityEngine;

namespace Melretec.EKP
{
    public sealed class IanJumpState : IanState
    {
        /// <summary>
        /// Seconds since takeoff, used as a grace period before landing is allowed.
        /// </summary>
        private float _stateTimer;
        
        public IanJumpState(StateMachine stateMachine, IanController controller) : base(stateMachine, controller)
        {
        }

        public override void Start()
        {
            base.Start();
            
            // Reset state
            _stateTimer = 0;
            // Clears the coyote timer that the idle state checks before allowing a jump.
            physics.CoyoteTimer = 0;
            
            // Setup jump physics
            physics.GravityScale = settings.GravityScale;
            
            // Apply jump force
            var jumpForce = physics.CalculateJumpForce(settings.JumpHeight);
            // Vertical velocity is zeroed before the impulse, so jump height does not depend on
            // prior vertical motion, such as a downward velocity.
            physics.ResetVerticalVelocity();
            physics.AddForce(Vector2.up * jumpForce, ForceMode2D.Impulse);
            
            // Play sound
            controller.AudioHandler?.PlayJump();
        }

        public override void Update()
        {
            physics.UpdateHorizontalDirection();
            
            _stateTimer += Time.deltaTime;
            
            // Check for landing
            if (physics.Grounded && _stateTimer > settings.JumpTimeToCheckGroundAndWall)
            {
                ChangeState(controller.LandState);
            }

            visual?.UpdateJump();
        }

        public override void FixedUpdate()
        {
            physics.UpdateSpeed(false, false);
            
            CutJumpShort();
        }
        
        /// <summary>
        /// Adds force only when upward velocity is at least the minimum-height value, jump is
        /// released and velocity is not below MaxFallSpeed.
        /// </summary>
        private void CutJumpShort()
        {
            // Minimum jump force
            var minJumpForce = physics.CalculateJumpForce(settings.MinimumJumpHeight);
            
            if (physics.CurrentVelocity.y < minJumpForce)
            {
                return;
            }

            // Check if player is still holding the jump button
            if (input.PressingJump)
            {
                return;
            }

            // Check if the jump has reached the peak
            if (physics.CurrentVelocity.y < settings.MaxFallSpeed)
            {
                return;
            }

            // Cut the jump short by applying an extra force
            physics.AddForce(Vector2.up * (physics.GravityScaled * physics.Mass * 4), ForceMode2D.Force);
        }

        public override void End()
        {
            // Reset jump input
            input.Jumped();
            
            base.End();
        }
    }
}
