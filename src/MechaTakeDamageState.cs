using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Hurt reaction after a hit that did not kill. Plays the ground or air hurt clip, scales the
    /// vertical speed by TakeDamageVerticalSpeedMultiplier and slows to a stop; after the clip the
    /// mech falls, walks or stands. Its OnStart is heard by the HUD and the damage overlay.
    /// </summary>
    public sealed class MechaTakeDamageState : MechaState
    {
        private float stateTimer;
        private float stateTime;

        public MechaTakeDamageState(StateMachine stateMachine, MechaController controller) : base(stateMachine,
            controller)
        {
        }

        public override void Start()
        {
            stateTimer = 0f;
            // The previous state may have left gravity off (jump takeoff, dash, melee pull).
            physics.GravityScale = controller.NewSettings.GravityScale;

            Vector2 velocity = physics.CurrentVelocity;
            velocity.y *= controller.NewSettings.TakeDamageVerticalSpeedMultiplier;
            physics.CurrentVelocity = velocity;

            if (physics.Grounded)
            {
                stateTime = controller.NewVisual.Clips.TakeDamageGroundLength;
                controller.NewVisual.CrossFade(controller.NewVisual.Clips.TakeDamageGroundHash, 0);
            }
            else
            {
                stateTime = controller.NewVisual.Clips.TakeDamageAirLength;
                controller.NewVisual.CrossFade(controller.NewVisual.Clips.TakeDamageAirHash, 0);
            }

            shooter?.Disable();

            base.Start();
        }

        public override void Update()
        {
            if (stateTimer >= stateTime)
            {
                if (!physics.Grounded)
                {
                    ChangeState(controller.FallState);
                }
                else if (input.Direction.x != 0f && !input.HoldingLock &&
                         !physics.IsWalkingTowardsWall(input.Direction.x))
                {
                    ChangeState(controller.WalkState);
                }
                else
                {
                    ChangeState(controller.IdleState);
                }

                return;
            }

            stateTimer += Time.deltaTime;
        }

        public override void FixedUpdate()
        {
            // Ground is only checked when not rising, so a hit during a jump is not read as landing.
            if (physics.CurrentVelocity.y <= 0f)
            {
                physics.CheckGround();
            }

            physics.CheckWall();

            Vector2 velocity = physics.CurrentVelocity;
            velocity.y = Mathf.Clamp(velocity.y, controller.NewSettings.MaxFallSpeed, float.MaxValue);
            physics.UpdateSpeed(velocity, true);
        }

        public override string ToString()
        {
            return "MechaTakeDamageState";
        }
    }
}
