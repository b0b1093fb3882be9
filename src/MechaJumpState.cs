/*
 * Performs a ground or air jump. Start counts the jump and computes the impulse at normal gravity,
 * then zeroes gravity and vertical velocity. The first FixedUpdate applies the impulse once, and
 * later steps restore gravity, add extra pull when jump is released or while descending, and
 * update horizontal speed. Update handles guard, timed cancels into dash, dodge, air jump or
 * melee, landing and wall grabs, and advances the timer that drives those windows and the audio.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class MechaJumpState : MechaState
    {
        private float stateTimer;
        private bool jumpedFromGround;
        private float force;
        /// <summary>
        /// Set on the first FixedUpdate so the impulse is applied only once per entry into this
        /// state.
        /// </summary>
        private bool forceApplied;

        public MechaJumpState(StateMachine stateMachine, MechaController controller) : base(stateMachine, controller)
        {
        }


        public override void Start()
        {
            forceApplied = false;
            stateTimer = 0;
            // Clearing both ground timers stops them from still reporting recent ground contact
            // after takeoff.
            physics.CoyoteTimer = 0;
            physics.GroundedGraceTimer = 0;
            controller.Stats.JumpCount++;
            // Idle and Land reset JumpCount to 0, and Fall raises 0 to 1. A count of 1 after
            // incrementing therefore means the jump left the ground.
            jumpedFromGround = controller.Stats.JumpCount == 1;

            // Gravity is set to the configured scale before CalculateJumpForce, so the force is
            // computed for normal gravity. It is then zeroed until the impulse step.
            physics.GravityScale = controller.NewSettings.GravityScale;
            force = physics.CalculateJumpForce(controller.NewSettings.JumpHeight);

            //Need to be set to zero to ensure a smooth jump 
            physics.GravityScale = 0;
            physics.ResetVerticalVelocity();

            shooter?.Enable();

            controller.NewVisual.CrossFade(
                controller.Stats.JumpCount < 2
                    ? controller.NewVisual.Clips.JumpGroundHash
                    : controller.NewVisual.Clips.JumpAirHash, 0);
            
            // Land already plays ground dust in its Start, so a jump straight from landing skips a
            // second burst.
            if (jumpedFromGround && stateMachine.PreviousState != controller.LandState)
            {
                controller.NewVisual.PlayDustGroundVFX();
            }

            controller.AudioHandler?.StartJump();

            base.Start();
        }

        // Update is called once per frame
        public override void Update()
        {
            physics.UpdateHorizontalDirection();
            if (physics.HorizontalDirectionChanged)
            {
                physics.Speed = 0;
            }

            controller.NewVisual.UpdateHorizontalDirection();

            if (input.HoldingGuard && controller.Stats.ShieldAvailable)
            {
                ChangeState(controller.GuardState, false);
                return;
            }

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

                        // An air jump needs JumpCount of at most MaxJumps and JumpTimeToAirJump
                        // elapsed. For example, with MaxJumps of 2, re-entry is allowed at counts
                        // 1 and 2, and the second re-entry raises the count to 3, which blocks any
                        // more.
                        if (controller.Stats.JumpCount <= controller.NewSettings.MaxJumps &&
                            stateTimer >= controller.NewSettings.JumpTimeToAirJump)
                        {
                            ChangeState(controller.JumpState, Dequeue);
                            return;
                        }

                        break;
                    case InputCommand.Melee:
                        // Melee is held back until JumpTimeToMelee has passed; until then the
                        // command stays queued.
                        if (stateTimer >= controller.NewSettings.JumpTimeToMelee)
                        {
                            ChangeState(controller.MeleeState, Dequeue);
                            return;
                        }

                        break;
                }
            }

            if (physics.Grounded)
            {
                ChangeState(controller.LandState, false);
                return;
            }

            // Wall grabs wait for JumpTimeToCheckGroundAndWall. After that, still rising or
            // pushing up more than 0.25 climbs; otherwise the mecha slides.
            if (physics.IsTouchingWallFull && stateTimer >= controller.NewSettings.JumpTimeToCheckGroundAndWall)
            {
                if (input.Direction.x.Equals(physics.WallTouchingDirection) || input.Direction.y > 0f)
                {
                    if (physics.CurrentVelocity.y > 0f || input.Direction.y > .25f)
                    {
                        ChangeState(controller.WallClimbState, false);
                        return;
                    }

                    ChangeState(controller.WallSlideState, false);
                    return;
                }
            }

            // The returns above skip this, so the timer is not advanced on a frame that changes
            // state.
            stateTimer += Time.deltaTime;
            controller.AudioHandler?.ChangeJumpParameters(stateTimer, controller.Stats.JumpCount);
        }

        public override void FixedUpdate()
        {
            if (!forceApplied)
            {
                // The impulse is applied in the physics step, while gravity is still zero from
                // Start.
                physics.AddForce(Vector2.up * force, ForceMode2D.Impulse);
                forceApplied = true;
            }
            else
            {
                // Gravity comes back from the second physics step onward.
                physics.GravityScale = controller.NewSettings.GravityScale;

                Vector2 velocity = physics.CurrentVelocity;

                physics.CheckCeiling();

                float maxFallVelocity = input.HoldingLock ? controller.NewSettings.AimMaxFallSpeed : controller.NewSettings.MaxFallSpeed;

                //Add extra gravity force when the player is not jumping or is falling (it doesn't vary with the object mass)
                if (stateTimer > .1f)
                {
                    // The && binds tighter than the ||, so the force applies when jump is not
                    // held, or when descending between -1 and the fall cap. Releasing jump early
                    // therefore shortens the jump.
                    if (!input.HoldingJump ||
                        physics.CurrentVelocity.y < -1 && physics.CurrentVelocity.y > maxFallVelocity)
                    {
                        physics.AddForce(Vector2.up * (physics.GravityScaled * physics.Mass), ForceMode2D.Force);
                    }
                }

                if (physics.CurrentVelocity.y < 0)
                {
                    // Ground is checked only while descending, so the rising takeoff steps cannot
                    // land the mecha.
                    physics.CheckGround();
                }

                physics.CheckWall();

                //If the player hits the wall, reduce the speed (quarter of max speed), this is to avoid too long sliding when the player is in the air
                if (physics.IsTouchingWall)
                {
                    physics.Speed = Mathf.Clamp(physics.Speed, 0, controller.NewSettings.MaxSpeed / 4f);
                }

                // The velocity is re-read after the forces and checks above, so the clamp and the
                // speed update use current values.
                velocity = physics.CurrentVelocity;
                velocity.y = Mathf.Clamp(velocity.y, maxFallVelocity,
                    float.MaxValue);

                // The order is turbo, then aiming, then the normal speed update; each branch
                // returns after setting the aim particles.
                if (physics.Turbo)
                {
                    physics.UpdateSpeedWithTurbo(velocity);
                    controller.NewVisual.Particles?.StopAimFloat();
                    return;
                }

                if (input.HoldingLock)
                {
                    physics.UpdateSpeedWithAiming(velocity);
                    controller.NewVisual.Particles?.PlayAimFloat();
                    return;
                }

                physics.UpdateSpeed(velocity);
                controller.NewVisual.Particles?.StopAimFloat();
            }
        }

        public override void End()
        {
            controller.AudioHandler?.StopJump(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            base.End();
        }

        public override string ToString()
        {
            return "MechaJumpState";
        }
    }
}
