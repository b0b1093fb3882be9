/*
 * Idle behaviour for the character. On entry all motion is zeroed. Each frame, input and physics
 * flags pick a transition in priority order: jump, stairs, fall, then walk. Each physics step
 * keeps ground contact, decelerates, and handles dropping through a platform or stepping down
 * stairs.
 */
namespace Melretec.EKP
{
    public sealed class IanIdleState : IanState
    {
        public IanIdleState(StateMachine stateMachine, IanController controller) : base(stateMachine, controller)
        {
        }

        public override void Start()
        {
            physics.ResetVelocity();
            physics.Speed = 0;
            base.Start();
        }

        public override void Update()
        {
            // Check for jump input
            if (!input.HoldingFallPlatform && input.PressingJump && physics.OnCoyoteTime)
            {
                // Jump is checked before every other transition, and the return keeps a second
                // ChangeState from running in the same frame.
                ChangeState(controller.JumpState);
                return;
            }

            // Check for stairs
            if (physics.OnStairs && input.Direction.y > 0.5f)
            {
                // Climbing needs OnStairs plus upward input above 0.5, while descending needs
                // OverStairs plus downward input below -0.5, so a slight stick tilt keeps the
                // character idle.
                ChangeState(controller.StairsState);
            }
            else if (physics.OverStairs && input.Direction.y < -0.5f)
            {
                ChangeState(controller.StairsState);
            }
            // Check for falling
            else if (!physics.Grounded)
            {
                ChangeState(controller.FallState);
            }
            // Check for walking
            else if (input.Direction.x != 0 && !physics.IsTouchingWall)
            {
                // Pushing into a wall leaves the character idle instead of starting a walk.
                ChangeState(controller.StartWalkingState);
            }
            else
            {
                visual?.UpdateIdle();
            }
        }

        public override void FixedUpdate()
        {
            // Update facing direction
            physics.UpdateHorizontalDirection();

            // Check if still on ground
            physics.HandleGroundCollision();

            // Apply deceleration when on ground
            physics.UpdateSpeed(true, physics.IsTouchingWall);
            
            // Handle platform falling through input
            if (input.HoldingFallPlatform)
            {
                physics.FallThroughPlatform();
            }
            
            // Handle stairs interactions
            if (physics.OverStairs && input.Direction.y < 0)
            {
                // This step needs only some downward input, unlike the -0.5 threshold for
                // switching to StairsState.
                physics.MoveDownStairs();
            }
        }
    }
}
