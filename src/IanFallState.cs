namespace Melretec.EKP
{
    public sealed class IanFallState : IanState
    {
        public IanFallState(StateMachine stateMachine, IanController controller) : base(stateMachine, controller)
        {
        }

        public override void Update()
        {
            // Within the coyote time after leaving the ground a jump is still taken.
            if (!input.HoldingFallPlatform && input.PressingJump && physics.OnCoyoteTime)
            {
                ChangeState(controller.JumpState);
                return;
            }

            // Exit to land state if grounded or on stairs
            if (physics.Grounded || physics.OnStairs)
            {
                // Touching stairs also counts as landing, so a fall onto stairs passes through the
                // land state first.
                ChangeState(controller.LandState);
            }
        }

        public override void FixedUpdate()
        {
            // Handle collision with ground
            physics.HandleGroundCollision();
        }
    }
}
