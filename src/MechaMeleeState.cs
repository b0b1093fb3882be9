/*
 * Runs a mecha's melee attack as one state of a state machine. Start picks a combo step and an
 * attack direction from input and timing, takes the matching clip length as the state's duration,
 * and starts the animation and sound. Update advances a timer, lets guard or a buffered command
 * cancel the attack after an interruption window, and once the clip is over hands off to fall,
 * land, walk or idle. FixedUpdate either applies gravity with a capped fall speed or, after
 * HandleAttack reports a hit on a target with attraction, overrides velocity to pull the mecha
 * toward it for a set duration.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class MechaMeleeState : MechaState, IAttackHandler
    {
        /// <summary>
        /// Seconds since Start. It is advanced at the end of Update, so every check in a frame sees
        /// the previous frame's value.
        /// </summary>
        float stateTimer;

        /// <summary>
        /// Length of the chosen clip. Update leaves the state once stateTimer passes this plus 0.05
        /// seconds.
        /// </summary>
        float stateTime;

        /// <summary>
        /// Kept across entries into the state so chained presses can build a combo. Only steps 2
        /// and 3 pick their own clips; any other value uses the step 1 clips.
        /// </summary>
        int comboCount;

        float holdMeleeTimer;

        /// <summary>
        /// Set by Start and read when the attack ends. It chooses LandState over walk or idle if
        /// the mecha is grounded at that point.
        /// </summary>
        bool shouldLand;

        bool hitSomething;

        /// <summary>
        /// While true, FixedUpdate drives velocity toward the hit target and Update stops
        /// re-reading facing from input.
        /// </summary>
        bool attractToFirstHit;

        float attractionLerp;

        public bool StartedGrounded { get; private set; }

        Vector2 attractionForce;

        Vector2 damageForce;

        AttackDirection direction;

        AttackInfo attackInfo;

        public MechaMeleeState(StateMachine stateMachine, MechaController controller) : base(stateMachine, controller)
        {
            // Built once per state instance. The damage amount is read here, then only
            // HitDirection is rewritten on each hit.
            attackInfo = new AttackInfo
            {
                Attacker = controller.transform,
                DamageType = DamageType.Melee,
                DamageAmount = controller.NewSettings.WeakMeleeDamageAmount,
            };
        }

        public override void Start()
        {
            hitSomething = false;

            hitBox?.SetHandlerAndActivate(this);

            shouldLand = false;
            attractToFirstHit = false;
            attractionLerp = 0f;

            physics.ResetVerticalVelocity();
            physics.Turbo = false;

            stateTimer = 0f;

            // LastMeleeTime is overwritten right after the gap is measured. With a cooldown of 0.5
            // and a max combo of 3, presses 0.3 seconds apart give steps 1, 2, 3, 1. A gap longer
            // than 0.5 restarts at step 1.
            float timeSinceLastMelee = Time.time - physics.LastMeleeTime;
            physics.LastMeleeTime = Time.time;

            if (timeSinceLastMelee > controller.NewSettings.MeleeCooldownTime)
            {
                comboCount = 1;
            }
            else
            {
                if (comboCount >= controller.NewSettings.MeleeMaxComboCount)
                    comboCount = 1;
                else
                    comboCount++;
            }

            StartedGrounded = physics.Grounded;

            int hash;
            // A raw vertical input past 0.5 picks the up or down air attack even when grounded.
            // Both set shouldLand, so they finish through LandState if the mecha is on the ground
            // at the end.
            if (Mathf.Abs(input.RawDirection.y) > 0.5f)
            {
                if (input.Direction.y < 0)
                {
                    direction = AttackDirection.Downward;
                    stateTime = controller.NewVisual.Clips.MeleeAirDownLength;
                    damageForce = Vector2.down;
                }
                else
                {
                    direction = AttackDirection.Upward;
                    stateTime = controller.NewVisual.Clips.MeleeAirUpLength;
                    damageForce = Vector2.up;
                }

                shouldLand = true;
            }
            else
            {
                direction = AttackDirection.Forward;
                damageForce = Vector2.right * physics.HorizontalDirection;
                stateTime = comboCount switch
                {
                    2 => physics.Grounded ? controller.NewVisual.Clips.MeleeGround2Length : controller.NewVisual.Clips.MeleeAir2Length,
                    3 => physics.Grounded ? controller.NewVisual.Clips.MeleeGround3Length : controller.NewVisual.Clips.MeleeAir3Length,
                    _ => physics.Grounded ? controller.NewVisual.Clips.MeleeGround1Length : controller.NewVisual.Clips.MeleeAir1Length,
                };

                // A forward attack started in the air lands afterwards. One started on the ground
                // returns to walk or idle.
                shouldLand = !StartedGrounded;
            }

            if (direction == AttackDirection.Downward)
            {
                // Up and down attacks fire triggers, which End clears. Forward attacks cross-fade
                // straight to the clip for the current combo step and grounded state.
                controller.NewVisual.SetTrigger(controller.NewVisual.Clips.MeleeAirDownHash);
            }
            else if (direction == AttackDirection.Upward)
            {
                controller.NewVisual.SetTrigger(controller.NewVisual.Clips.MeleeAirUpHash);
            }
            else
            {
                if (physics.Grounded)
                {
                    hash = comboCount switch
                    {
                        2 => controller.NewVisual.Clips.MeleeGround2Hash,
                        3 => controller.NewVisual.Clips.MeleeGround3Hash,
                        _ => controller.NewVisual.Clips.MeleeGround1Hash,
                    };

                    controller.NewVisual.CrossFade(hash, 0);
                }
                else
                {
                    hash = comboCount switch
                    {
                        2 => controller.NewVisual.Clips.MeleeAir2Hash,
                        3 => controller.NewVisual.Clips.MeleeAir3Hash,
                        _ => controller.NewVisual.Clips.MeleeAir1Hash,
                    };

                    controller.NewVisual.CrossFade(hash, 0);
                }
            }

            controller.AudioHandler?.PlayAttackMelee(comboCount);

            holdMeleeTimer = 0f;

            base.Start();
        }

        public override void End()
        {
            // Both triggers are reset so one left unconsumed cannot fire after this state ends.
            hitBox?.Deactivate();
            controller.NewVisual.UpdateHorizontalDirection();

            controller.NewVisual.ResetTrigger(controller.NewVisual.Clips.MeleeAirUpHash);
            controller.NewVisual.ResetTrigger(controller.NewVisual.Clips.MeleeAirDownHash);

            base.End();
        }

        public override void Update()
        {
            // Facing follows input only during the first MeleeTimeToCheckDirection seconds. In the
            // last 0.1 seconds of the clip, only the visual is re-synced with the physics
            // direction.
            if (stateTimer < controller.NewSettings.MeleeTimeToCheckDirection && !attractToFirstHit)
            {
                physics.UpdateHorizontalDirection();
                controller.NewVisual.UpdateHorizontalDirection();
            }
            if (stateTimer > stateTime - 0.1f)
            {
                controller.NewVisual.UpdateHorizontalDirection();
            }

            // After MeleeInterruptionTime, guard takes priority when the shield is available, then
            // any buffered command that is handled.
            if (stateTimer > controller.NewSettings.MeleeInterruptionTime)
            {
                if (input.HoldingGuard && controller.Stats.ShieldAvailable)
                {
                    ChangeState(controller.GuardState, false);
                    return;
                }

                if (input.TryPeekCommand(out InputCommand command))
                {
                    switch (command)
                    {
                        case InputCommand.Dash:
                            ChangeState(controller.DashState, true);
                            return;
                        case InputCommand.Dodge:
                            ChangeState(controller.DodgeState, true);
                            return;
                        case InputCommand.Jump:
                            // A jump only cancels the attack on the ground with jumps left.
                            // Otherwise the command falls through and the attack continues.
                            if (physics.Grounded && controller.Stats.JumpCount < controller.NewSettings.MaxJumps)
                            {
                                ChangeState(controller.JumpState, true);
                                return;
                            }
                            break;
                        case InputCommand.Melee:
                            // Re-entering this state through a Melee command lets a chained press
                            // reach Start within the cooldown and raise comboCount.
                            ChangeState(controller.MeleeState, true);
                            return;
                    }
                }

            }

            // Exit order: airborne goes to fall, then to land if shouldLand, then to walk if there
            // is horizontal input, else idle.
            if (stateTimer > stateTime + 0.05f)
            {
                if (!physics.Grounded)
                {
                    ChangeState(controller.FallState, false);
                }
                else if (shouldLand)
                {
                    ChangeState(controller.LandState, false);
                }
                else if (input.Direction.x != 0f)
                {
                    ChangeState(controller.WalkState, false);
                }
                else
                {
                    ChangeState(controller.IdleState, false);
                }
            }

            stateTimer += Time.deltaTime;
        }

        public override void FixedUpdate()
        {
            if (attractToFirstHit)
            {

                // In FixedUpdate, Time.deltaTime is the fixed step. A 0.2 second duration at a
                // 0.02 step therefore ends after 10 steps. The attraction velocity is reapplied
                // every step until then, and then zeroed.
                attractionLerp += Time.deltaTime / controller.NewSettings.MeleeAttractionDuration;
                physics.CurrentVelocity = attractionForce;

                attractionLerp = Mathf.Clamp01(attractionLerp);
                if (attractionLerp >= 1f)
                {
                    physics.CurrentVelocity = Vector2.zero;
                    attractToFirstHit = false;
                }
            }
            else
            {
                physics.CheckGround();

                physics.GravityScale = controller.NewSettings.GravityScale;

                Vector2 velocity = physics.CurrentVelocity;
                // MeleeMaxFallSpeed is the lower bound on vertical velocity. At -5, the mecha
                // falls no faster than 5 units per second while upward speed is untouched.
                velocity.y = Mathf.Clamp(velocity.y, controller.NewSettings.MeleeMaxFallSpeed, float.MaxValue);

                physics.UpdateSpeed(velocity, false);
            }
        }

        public void HandleAttack(IDamageTaker damageTaker)
        {
            Vector2 center = controller.Center;
            // Unit vector from the mecha's center to the target's attraction point. It serves as
            // both the hit direction and the pull direction.
            Vector2 direction = ((Vector2)damageTaker.AttractionTransform.position - center).normalized;

            attackInfo.HitDirection = direction;

            // The impulse fires only on the first hit of this attack. The freeze fires only when
            // that first hit is combo step 1.
            if (!hitSomething)
                controller.ImpulseSource.GenerateImpulse();

            if (comboCount == 1 && !hitSomething)
            {
                controller.StartCoroutine(controller.FreezeDamageEnumerator());
            }

            hitSomething = true;

            // Only the first target with attraction starts a pull, at 9.8 units per second toward
            // it with gravity off. Facing flips if the target lies behind; Mathf.Sign treats 0 as
            // positive.
            if (!attractToFirstHit && damageTaker.HasAttraction)
            {
                attractToFirstHit = true;
                attractionLerp = 0f;

                physics.GravityScale = 0f;

                attractionForce = direction * 9.8f;
                physics.CurrentVelocity = attractionForce;

                if (Mathf.Sign(direction.x) != physics.HorizontalDirection)
                {
                    physics.HorizontalDirection *= -1f;
                    controller.NewVisual.UpdateHorizontalDirection();
                }
            }

            damageTaker.TakeDamage(attackInfo);

            // Every landed hit clears JumpCount, which restores the jumps checked against
            // MaxJumps.
            controller.Stats.JumpCount = 0;
        }

        public override string ToString()
        {
            return nameof(MechaMeleeState);
        }

        /// <summary>
        /// Chosen in Start from vertical input. It selects the clip and the landing behaviour of
        /// the attack.
        /// </summary>
        public enum AttackDirection
        {
            Upward,
            Downward,
            Forward,
        }
    }
}
