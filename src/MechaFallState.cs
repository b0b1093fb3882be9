/*
 * Handles the airborne state when the mecha is not jumping. Start restores gravity, keeps full
 * speed when coming from a dash without a turn, and starts the fall clip and audio. Update checks,
 * in priority order, a held guard, a queued dash, dodge, jump or melee command, landing, and then
 * wall contact. FixedUpdate checks ground and wall, adds the extra gravity force while descending,
 * caps both the fall and the wall-contact speed, and picks one of three speed updates.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace Melretec.EKP
{
    public sealed class MechaFallState : MechaState
    {
        public MechaFallState(StateMachine stateMachine, MechaController controller) : base(stateMachine, controller)
        {
        }

        public override void Start()
        {
            physics.GravityScale = controller.NewSettings.GravityScale;
            // Carries dash momentum into the fall: if the last state was a dash and the mecha did
            // not turn, horizontal speed starts at MaxSpeed.
            if (PreviousState is MechaDashState && !physics.HorizontalDirectionChanged)
            {
                physics.Speed = controller.NewSettings.MaxSpeed;
            }

            shooter?.Enable();
            controller.NewVisual.CrossFade(controller.NewVisual.Clips.FallHash, 0);
            controller.AudioHandler?.StarFall();

            base.Start();
        }

        public override void End()
        {
            controller.NewVisual.Particles?.StopAimFloat();
            controller.AudioHandler?.StopFall(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            base.End();
        }

        public override void Update()
        {
            physics.UpdateHorizontalDirection();
            if (physics.HorizontalDirectionChanged)
            {
                // Turning in mid-air restarts horizontal speed from zero.
                physics.Speed = 0f;
            }

            controller.NewVisual.UpdateHorizontalDirection();

            if (input.HoldingGuard && controller.Stats.ShieldAvailable)
            {
                ChangeState(controller.GuardState, false);
                return;
            }

            // Commands are only peeked here, and the Dequeue argument passed to ChangeState
            // governs their removal. A command that fails its check, such as Dash while CanDash is
            // false, stays queued.
            if (input.TryPeekCommand(out var command))
            {
                switch (command)
                {
                    case InputCommand.Dash:
                        if (physics.CanDash)
                        {
                            ChangeState(controller.DashState, Dequeue);
                            return;
                        }

                        break;
                    case InputCommand.Dodge:
                        if (stats.CanDodge)
                        {
                            ChangeState(controller.DodgeState, Dequeue);
                            return;
                        }

                        break;
                    case InputCommand.Jump:
                        if (controller.Stats.JumpCount <= controller.NewSettings.MaxJumps)
                        {
                            // A positive WallCoyoteTimer means wall contact was recent, so Jump
                            // becomes a wall jump instead of an air jump.
                            if (physics.WallCoyoteTimer <= 0)
                            {
                                // Falling without a jump spends the ground jump; JumpState counts this one.
                                if (controller.Stats.JumpCount == 0)
                                    controller.Stats.JumpCount++;
                                ChangeState(controller.JumpState, Dequeue);
                            }
                            else
                            {
                                ChangeState(controller.WallJumpState, Dequeue);
                            }

                            return;
                        }

                        break;
                    case InputCommand.Melee:
                        ChangeState(controller.MeleeState, Dequeue);
                        return;
                }
            }

            if (physics.Grounded)
            {
                ChangeState(controller.LandState, false);
                return;
            }

            // Wall states need full wall contact plus input pressing toward the wall or upward.
            // Pressing more than 0.25 upward climbs; otherwise the mecha slides.
            if (physics.IsTouchingWallFull)
            {
                if (input.Direction.x.Equals(physics.WallTouchingDirection) || input.Direction.y > 0f)
                {
                    if (input.Direction.y > .25f)
                    {
                        ChangeState(controller.WallClimbState, false);
                        return;
                    }

                    ChangeState(controller.WallSlideState, false);
                    return;
                }
            }
        }

        public override void FixedUpdate()
        {
            physics.CheckGround();
            physics.CheckWall();

            Vector2 velocity = physics.CurrentVelocity;
            // Aiming with lock held uses its own fall cap, AimMaxFallSpeed.
            float maxFallVelocity = input.HoldingLock ? controller.NewSettings.AimMaxFallSpeed : controller.NewSettings.MaxFallSpeed;

            //Add extra gravity force (it doesn't vary with the object mass)
            if (physics.CurrentVelocity.y < -1 && velocity.y > maxFallVelocity)
            {
                // The force is only applied between -1 and the cap. The velocity is re-read so the
                // later clamp works on the updated value.
                physics.AddForce(Vector2.up * (physics.GravityScaled * physics.Mass), ForceMode2D.Force);
                velocity = physics.CurrentVelocity;
            }

            if (physics.IsTouchingWall)
            {
                // On wall contact, speed is capped at a quarter of MaxSpeed; for example, 8 gives
                // 2.
                physics.Speed = Mathf.Clamp(physics.Speed, 0, controller.NewSettings.MaxSpeed / 4f);
            }

            // maxFallVelocity acts as a floor here: with a cap of -20, a velocity of -25 becomes
            // -20.
            velocity.y = Mathf.Clamp(velocity.y, maxFallVelocity, float.MaxValue);

            // Turbo takes precedence over aiming, and the aim float particles play only in the
            // aiming branch.
            if (physics.Turbo)
            {
                physics.UpdateSpeedWithTurbo(velocity);
                controller.NewVisual.Particles?.StopAimFloat();
            }
            else if (input.HoldingLock)
            {
                physics.UpdateSpeedWithAiming(velocity);
                controller.NewVisual.Particles?.PlayAimFloat();
            }
            else
            {
                physics.UpdateSpeed(velocity);
                controller.NewVisual.Particles?.StopAimFloat();
            }
            
            // Fall time feeds a global audio parameter that is clamped at 1.5.
            AudioParameters.SetGlobalParameterClamped(physics.FallTimeAudioParameter, physics.FallTime, maxValue: 1.5f);
        }

        public override string ToString()
        {
            return "MechaFallState";
        }
    }
}
