namespace Melretec.EKP
{
    public sealed class IanFallState : IanState
    {
        public IanFallState(StateMachine stateMachine, IanController controller) : base(stateMachine, controller)
        {
        }

        public override void Update()
        {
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
