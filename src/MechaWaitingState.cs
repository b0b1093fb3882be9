namespace Melretec.EKP
{
    /// <summary>
    /// Hold after the boss dies: the mech stops, stands in the idle pose with the shooter off, and
    /// nothing here leaves the state. It is only settled on the ground if it was in the air.
    /// </summary>
    public sealed class MechaWaitingState : MechaState
    {
        public MechaWaitingState(StateMachine stateMachine, MechaController controller) : base(stateMachine,
            controller)
        {
        }

        public override void Start()
        {
            physics.ResetVelocity();
            physics.Turbo = false;
            physics.GravityScale = controller.NewSettings.GravityScale;
            controller.Stats.JumpCount = 0;

            controller.NewVisual.CrossFade(controller.NewVisual.Clips.IdleHash, 0);
            shooter?.Disable();

            base.Start();
        }

        public override void Update()
        {
        }

        public override void FixedUpdate()
        {
            // Gravity stays on so a mech caught in the air comes down; CheckGround holds it there.
            physics.CheckGround();
            physics.ResetHorizontalVelocity();
        }

        public override string ToString()
        {
            return "MechaWaitingState";
        }
    }
}
