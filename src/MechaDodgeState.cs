/*
 * Runs a timed dodge for the mecha. Start picks a ground or air variant from the grounded flag,
 * swaps the body collider for the dodge collider, and starts the trail and audio. Update steers
 * during an early window, opens jump, melee and guard cancels after set fractions of the duration,
 * and leaves for land, walk or fall once the duration has passed. FixedUpdate drives horizontal
 * velocity and limits the fall. End undoes the collider swap and records LastDodgeTime, and the
 * startedGrounded flag captured in Start selects the behaviour of every later call.
 */
using System;
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class MechaDodgeState : MechaState
    {
        private float duration; //Time to finish the dodge
        private float stateTimer;
        private Boolean startedGrounded;
        private float groundedSpeed; //When dash on the ground this is the max speed reachable
        /// <summary>
        /// This value persists across dodges on this state object. Ground dodges take it to 1 and
        /// then 2, and reaching 2 plays the other clip and resets it to 0, so ground dodges
        /// alternate between the two clips. Air dodges leave it unchanged.
        /// </summary>
        private int groundAnimationIndex;

        public MechaDodgeState(StateMachine stateMachine, MechaController controller) : base(stateMachine, controller)
        {
        }

        public override void Start()
        {
            startedGrounded = physics.Grounded;
            stateTimer = 0;
            if (startedGrounded)
            {
                // Duration is three quarters of the ground clip, so the state exits before the
                // clip ends. Speed then covers DodgeDisplacement in that time: for example, a 0.8
                // s clip gives a 0.6 s duration, and a displacement of 3 gives 5 units per second.
                duration = controller.NewVisual.Clips.DodgeGroundLength * 0.75f;
                groundedSpeed = controller.NewSettings.DodgeDisplacement / duration;
                physics.CurrentVelocity = Vector2.zero;
                groundAnimationIndex++;

                if (groundAnimationIndex == 1)
                {
                    controller.NewVisual.CrossFade(controller.NewVisual.Clips.DodgeGroundHash, 0);
                }
                else
                {
                    controller.NewVisual.CrossFade(controller.NewVisual.Clips.DodgeGroundCarWheelHash, 0);
                    groundAnimationIndex = 0;
                }
            }
            else
            {
                //Lift the mecha when it is in the air
                physics.CurrentVelocity = Vector2.up * 10;
                duration = controller.NewVisual.Clips.DodgeAirLength;
                controller.NewVisual.CrossFade(controller.NewVisual.Clips.DodgeAirHash, 0);
            }

            controller.AudioHandler?.StartJump();
            shooter?.Disable();
            controller.BodyDodgeCollider.enabled = true;
            // The colliders are swapped here and swapped back in End.
            controller.BodyCollider.enabled = false;
            controller.NewVisual.DodgeSpritesTrail.Play();

            base.Start();
        }

        public override void End()
        {
            controller.NewVisual.DodgeSpritesTrail.Stop();
            controller.AudioHandler?.StopJump(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            stats.LastDodgeTime = Time.time;
            controller.BodyDodgeCollider.enabled = false;
            controller.BodyCollider.enabled = true;

            base.End();
        }

        public override void Update()
        {
            // Air dodges can change facing for their whole length. Ground dodges can only change
            // it before DodgeTimeToCheckDirection, and after that the direction is locked.
            if (stateTimer < controller.NewSettings.DodgeTimeToCheckDirection || !startedGrounded)
            {
                physics.UpdateHorizontalDirection();
                controller.NewVisual.UpdateHorizontalDirection();
            }

            if (physics.HorizontalDirectionChanged)
            {
                physics.Speed = 0;
            }

            // Cancels open at half the duration, and melee and guard need 85%. For example, with a
            // 0.6 s duration a jump is accepted after 0.3 s and melee after 0.51 s.
            if (stateTimer > duration * .5f)
            {
                if (input.TryPeekCommand(out var command))
                {
                    switch (command)
                    {
                        case InputCommand.Jump:

                            if (physics.Grounded)
                            {
                                physics.Speed = controller.NewSettings.MaxSpeed;
                                ChangeState(controller.JumpState, Dequeue);
                                return;
                            }

                            if(controller.Stats.JumpCount <= controller.NewSettings.MaxJumps)
                            {
                                ChangeState(controller.JumpState, Dequeue);
                                return;
                            }

                            break;
                        case InputCommand.Melee:
                            if (stateTimer > duration * .85f)
                            {
                                ChangeState(controller.MeleeState, Dequeue);
                                return;
                            }
                            break;
                    }
                }

                // Guard is checked even when a queued command was not taken, so a held guard still
                // applies late in the dodge.
                if (stateTimer > duration * .85f && input.HoldingGuard && controller.Stats.ShieldAvailable)
                {
                    ChangeState(controller.GuardState, false);
                    return;
                }
            }

            if (stateTimer > duration)
            {
                if (physics.Grounded)
                {
                    var nextState = controller.Input.Direction.x == 0 ? (MechaState)controller.LandState : controller.WalkState;
                    ChangeState(nextState, false);
                }
                else
                {
                    ChangeState(controller.FallState, false);
                }
            }

            // The early returns above skip this increment and the audio update. The duration exit
            // does not return, so it still reaches them.
            stateTimer += Time.deltaTime;

            controller.AudioHandler?.ChangeJumpParameters(stateTimer, startedGrounded ? 1 : 2);
        }

        public override void FixedUpdate()
        {
            if (startedGrounded)
            {
                physics.CheckGround();
            }

            Vector2 velocity = physics.CurrentVelocity;

            if (physics.Grounded)
            {
                velocity.x = groundedSpeed * physics.HorizontalDirection;
            }
            else
            {
                velocity.x = groundedSpeed * physics.HorizontalDirection;

                // Inside the descent band, below -1 but above MaxFallSpeed, a force of
                // GravityScaled times Mass along Vector2.up is added. The velocity is then re-read
                // so the clamp below uses it.
                if (velocity.y > controller.NewSettings.MaxFallSpeed && velocity.y < -1)
                {
                    physics.AddForce(Vector2.up * (physics.GravityScaled * physics.Mass), ForceMode2D.Force);
                    velocity = physics.CurrentVelocity;
                }
            }

            // The dodge caps the fall at a third of MaxFallSpeed; for example, -30 gives a floor
            // of -10.
            velocity.y = Mathf.Clamp(velocity.y, controller.NewSettings.MaxFallSpeed / 3, float.MaxValue);

            if (startedGrounded)
            {
                // Ground dodges write the velocity directly so they travel a fixed displacement.
                // Air dodges go through UpdateSpeed with 1.25 times MaxSpeed and double
                // Acceleration.
                physics.CurrentVelocity = velocity;
            }
            else
            {
                physics.UpdateSpeed(velocity, controller.NewSettings.MaxSpeed * 1.25f,
                    controller.NewSettings.Acceleration * 2f, controller.NewSettings.Deceleration);
            }

            AudioParameters.SetGlobalParameterClamped(physics.FallTimeAudioParameter, physics.FallTime, maxValue: 1.5f);
        }

        public override string ToString()
        {
            return "MechaDodgeState";
        }
    }
}
