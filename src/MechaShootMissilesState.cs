using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Missile volley pose, entered when the launcher fires (it spawns the missiles itself). The
    /// mech stops horizontally, keeps falling under gravity, and after the clip goes to Fall or
    /// Idle. The shooter does not fire in this state.
    /// </summary>
    public sealed class MechaShootMissilesState : MechaState
    {
        private float stateTimer;

        public MechaShootMissilesState(StateMachine stateMachine, MechaController controller) : base(stateMachine,
            controller)
        {
        }

        public override void Start()
        {
            stateTimer = 0f;
            physics.Speed = 0f;
            physics.ResetHorizontalVelocity();
            // The previous state may have left gravity off (jump takeoff, dash, wall climb).
            physics.GravityScale = controller.NewSettings.GravityScale;

            controller.NewVisual.CrossFade(controller.NewVisual.Clips.ShootMissilesHash, 0);
            controller.AudioHandler?.PlayMissilesLaunch();

            base.Start();
        }

        public override void Update()
        {
            if (stateTimer >= controller.NewVisual.Clips.ShootMissilesLength)
            {
                ChangeState(physics.Grounded ? controller.IdleState : (MechaState)controller.FallState);
                return;
            }

            stateTimer += Time.deltaTime;
        }

        public override void FixedUpdate()
        {
            // Ground is only checked when not rising, so a volley during a jump is not read as
            // landing.
            if (physics.CurrentVelocity.y <= 0f)
            {
                physics.CheckGround();
            }

            Vector2 velocity = physics.CurrentVelocity;
            velocity.x = 0f;
            velocity.y = Mathf.Clamp(velocity.y, controller.NewSettings.MaxFallSpeed, float.MaxValue);
            physics.CurrentVelocity = velocity;
        }

        public override string ToString()
        {
            return "MechaShootMissilesState";
        }
    }
}
