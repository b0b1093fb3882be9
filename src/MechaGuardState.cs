/*
 * Holds the shield while guard is pressed. Start and FixedUpdate pick the ground or air guard clip
 * from the coyote timer, and FixedUpdate bleeds off horizontal velocity added through
 * AddKnockBack. Update leaves through ReleaseShield when guard is let go, or to a dash or dodge
 * command. End hands the remaining horizontal velocity to physics.Speed, so the next state starts
 * from it.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class MechaGuardState : MechaState
    {
        private static readonly int VerticalSpeedHash = Animator.StringToHash("VerticalSpeed");

        /// <summary>
        /// Tracks which guard clip is showing. It is compared with the coyote timer on each physics
        /// step, so a crossfade happens only when the state changes.
        /// </summary>
        private bool grounded;

        public MechaGuardState(StateMachine stateMachine, MechaController controller) : base(stateMachine, controller)
        {
        }

        public override void Start()
        {
            // Uses CoyoteTimer rather than Grounded, so a mecha that has just left the ground
            // still gets the ground guard clip.
            if (controller.Physics.CoyoteTimer > 0f)
            {
                grounded = true;
                controller.NewVisual?.CrossFade(controller.NewVisual.Clips.GuardHash, 0);
            }
            else
            {
                grounded = false;
                controller.NewVisual?.CrossFade(controller.NewVisual.Clips.AirGuardHash, 0);
            }

            shooter.Disable();
            
            base.Start();
        }

        public override void End()
        {
            physics.Speed = Mathf.Abs(physics.CurrentVelocity.x);
            
            base.End();
        }

        public override void Update()
        {
            controller.NewVisual?.UpdateHorizontalDirection();
            physics.UpdateHorizontalDirection();

            if (physics.HorizontalDirectionChanged)
            {
                // Turning while guarding scales speed by DecelerationMultiplier instead of zeroing
                // it.
                physics.Speed *= controller.NewSettings.DecelerationMultiplier;
            }

            if (!input.HoldingGuard)
            {
                ReleaseShield();
                return;
            }

            // Only Dash and Dodge are handled here, and other queued commands stay in the queue
            // while guarding.
            if (input.TryPeekCommand(out var command))
            {
                switch (command)
                {
                    case InputCommand.Dash:
                        if (!physics.CanDash)
                        {
                            return;
                        }

                        ChangeState(controller.DashState, Dequeue);
                        break;
                    case InputCommand.Dodge:
                        if (!stats.CanDodge)
                        {
                            return;
                        }

                        ChangeState(controller.DodgeState, Dequeue);
                        break;
                }
            }
        }

        public void ReleaseShield()
        {
            // A grounded mecha goes to idle and an airborne one goes to fall; input does not pick
            // a movement state here.
            var nextState = physics.Grounded ? controller.IdleState : (MechaState)controller.FallState;
            ChangeState(nextState, false);
        }

        public override void FixedUpdate()
        {
            physics.CheckGround();
            physics.CheckWall();

            Vector2 velocity = physics.CurrentVelocity;
            if (physics.Grounded)
            {
                velocity.y = 0f;
                // The Lerp factor is fixedDeltaTime over GuardKnockBackDecelerationDuration. With
                // 0.02 and 0.2, each step keeps 90% of the x velocity: 10, then 9, then 8.1.
                // Mathf.Lerp clamps the factor to 1, so a duration shorter than one step stops the
                // motion at once.
                velocity.x = Mathf.Lerp(velocity.x, 0f,
                    Time.fixedDeltaTime / controller.NewSettings.GuardKnockBackDecelerationDuration);
                physics.CurrentVelocity = velocity;
                controller.NewVisual?.SetFloat(VerticalSpeedHash, 0f);
            }
            else
            {
                float maxFallVelocity = input.HoldingLock
                    ? controller.NewSettings.AimMaxFallSpeed
                    : controller.NewSettings.MaxFallSpeed;

                // The airborne guard adds the same extra gravity force as falling, but it does not
                // clamp the fall speed.
                if (physics.CurrentVelocity.y < -1 && velocity.y > maxFallVelocity)
                {
                    physics.AddForce(Vector2.up * (physics.GravityScaled * physics.Mass), ForceMode2D.Force);
                    velocity = physics.CurrentVelocity;
                }

                velocity.x = Mathf.Lerp(velocity.x, 0f,
                    Time.fixedDeltaTime / controller.NewSettings.GuardKnockBackDecelerationDuration);
                physics.CurrentVelocity = velocity;

                controller.NewVisual?.SetFloat(VerticalSpeedHash, -1f);
            }

            if (controller.Physics.CoyoteTimer > 0f && !grounded)
            {
                grounded = true;
                controller.NewVisual?.CrossFade(controller.NewVisual.Clips.GuardHash, 0);
            }
            else if (controller.Physics.CoyoteTimer <= 0f && grounded)
            {
                grounded = false;
                controller.NewVisual?.CrossFade(controller.NewVisual.Clips.AirGuardHash, 0);
            }
        }

        public void AddKnockBack(Vector2 force)
        {
            // On the ground only the x part of the knockback is added, so (5, 3) pushes 5 sideways
            // with no lift. In the air the full vector is added.
            if (physics.Grounded)
            {
                Vector2 newVelocity = physics.CurrentVelocity;
                newVelocity.x += force.x;
                physics.CurrentVelocity = newVelocity;
            }
            else
            {
                Vector2 newVelocity = physics.CurrentVelocity;
                newVelocity += force;
                physics.CurrentVelocity = newVelocity;
            }
        }

        public override string ToString()
        {
            return "MechaGuardState";
        }
    }
}
