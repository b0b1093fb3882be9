using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Wind-up before the ultimate. The mech stops (gravity kept) and plays the anticipation clip;
    /// the facing may follow input during UltimateAnticipationTimeToAllowDirection, and after the
    /// clip the ultimate strikes.
    /// </summary>
    public sealed class MechaUltimateAnticipationState : MechaState
    {
        private float stateTimer;

        public MechaUltimateAnticipationState(StateMachine stateMachine, MechaController controller) : base(
            stateMachine, controller)
        {
        }

        public override void Start()
        {
            stateTimer = 0f;
            physics.Speed = 0f;
            physics.ResetHorizontalVelocity();
            physics.Turbo = false;

            controller.NewVisual.CrossFade(controller.NewVisual.Clips.UltimateAnticipationHash, 0);
            shooter?.Disable();

            base.Start();
        }

        public override void Update()
        {
            if (stateTimer < controller.NewSettings.UltimateAnticipationTimeToAllowDirection)
            {
                physics.UpdateHorizontalDirection();
                controller.NewVisual.UpdateHorizontalDirection();
            }

            if (stateTimer >= controller.NewVisual.Clips.UltimateAnticipationLength)
            {
                ChangeState(controller.UltimateState);
                return;
            }

            stateTimer += Time.deltaTime;
        }

        public override void FixedUpdate()
        {
            physics.CheckGround();

            Vector2 velocity = physics.CurrentVelocity;
            velocity.y = Mathf.Clamp(velocity.y, controller.NewSettings.MaxFallSpeed, float.MaxValue);
            // Speed is zero and stop is set, so the mech holds its place horizontally.
            physics.UpdateSpeed(velocity, true);
        }

        public override string ToString()
        {
            return "MechaUltimateAnticipationState";
        }
    }
}
