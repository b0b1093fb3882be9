/*
 * Drives the mech's dash as one state of a state machine. Start picks a direction from the
 * previous state and the input, may turn it toward the first enemy found in a view cone, then
 * zeroes gravity and sets a constant velocity, animation, particles and sound. FixedUpdate writes
 * that velocity again on every physics step and runs only the ground or ceiling probe that Start
 * chose, while Update picks the next state from the timer, contacts and input. HandleAttack is
 * reached through the hit box that Start registers: it damages the target and may set a bounce
 * flag that the next Update turns into the bounce state. End restores gravity, halves the velocity
 * and undoes the visual changes.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class MechaDashState : MechaState, IAttackHandler
    {
        /// <summary>
        /// Ordered counter-clockwise from +x in 45-degree steps, which GetDirectionEnum relies on
        /// when it casts a sector index; the wall branch of Start also sets Forward for a
        /// horizontal dash in either x direction.
        /// </summary>
        private enum DashDirection
        {
            Forward,
            UpwardForward,
            Upward,
            UpwardBackward,
            Backward,
            DownwardBackward,
            Downward,
            DownwardForward
        }

        /// <summary>
        /// Read by Update and the animation switch, where Upward and Downward lead to different
        /// exit states and clips.
        /// </summary>
        private DashDirection direction;

        /// <summary>
        /// Units per second, computed once in Start and reapplied in every FixedUpdate.
        /// </summary>
        private float dashSpeed;

        /// <summary>
        /// Seconds since Start; Update compares it with DashTime and with half of DashTime.
        /// </summary>
        private float stateTimer;

        private float initialAngle;

        /// <summary>
        /// Direction of travel, also sent as the hit direction; normalized except for a horizontal
        /// dash off a wall, where its length is the input's x magnitude.
        /// </summary>
        private Vector2 forceDirection;

        /// <summary>
        /// Start clears both probe flags and sets at most one, so FixedUpdate checks ground or
        /// ceiling but never both.
        /// </summary>
        private bool shouldCheckGround;

        private bool shouldCheckCeiling;

        /// <summary>
        /// Set by HandleAttack and read by Update before the dash timer is checked, so a bounce
        /// ends the dash early.
        /// </summary>
        private bool bounce;

        /// <summary>
        /// Lets FixedUpdate start the dust trail only once per dash, on the first grounded step.
        /// </summary>
        private bool resetDust;

        private readonly AttackInfo attackInfo;

        public MechaDashState(StateMachine stateMachine, MechaController controller) : base(stateMachine, controller)
        {
            // One instance serves every hit of this state; only HitDirection is rewritten per hit.
            attackInfo = new AttackInfo
            {
                Attacker = controller.transform,
                DamageType = DamageType.Dash,
                DamageAmount = controller.NewSettings.DashDamageAmount
            };
        }

        public void HandleAttack(IDamageTaker damageTaker)
        {
            if (damageTaker.CanBounceOnIt)
            {
                bounce = true;
            }

            // After a dash hit the jump counter is capped at 1; values of 0 or 1 stay as they are.
            if (controller.Stats.JumpCount > 1)
            {
                controller.Stats.JumpCount = 1;
            }

            attackInfo.HitDirection = forceDirection;
            
            damageTaker.TakeDamage(attackInfo);
        }

        public override void Start()
        {
            resetDust = false;

            // Contacts reach HandleAttack only if the shield was available when the dash began;
            // End deactivates the hit box.
            if (stats.ShieldAvailable) hitBox?.SetHandlerAndActivate(this);

            shouldCheckGround = false;
            shouldCheckCeiling = false;
            bounce = false;

            if (controller.Physics.Grounded)
            {
                controller.NewVisual.PlayDustGroundVFX();
            }

            // Apply dash
            switch (PreviousState)
            {
                case MechaWallSlideState or MechaWallClimbState:
                    // Dashing off a wall with no input goes straight up.
                    if (input.Direction == Vector2.zero)
                    {
                        direction = DashDirection.Upward;
                        forceDirection = Vector2.up;
                    }
                    else
                    {
                        var absHorizontal = Mathf.Abs(input.Direction.x);
                        var absVertical = Mathf.Abs(input.Direction.y);

                        if (absHorizontal > absVertical)
                        {
                            // Mostly horizontal input within 0.5 of HorizontalDirection also goes
                            // up: with HorizontalDirection 1, x 0.9 gives 0.1 and an upward dash,
                            // while x -0.9 gives 1.9 and a horizontal dash along -x at 0.9 of full
                            // speed.
                            if (Mathf.Abs(physics.HorizontalDirection - input.Direction.x) < 0.5f)
                            {
                                direction = DashDirection.Upward;
                                forceDirection = Vector2.up;
                            }
                            else
                            {
                                direction = DashDirection.Forward;
                                forceDirection = Vector2.right * input.Direction.x;
                            }
                        }
                        else
                        {
                            // Equal horizontal and vertical magnitudes also land here, so (0.7,
                            // -0.7) dashes straight down with the ground probe on.
                            if (input.Direction.y > 0)
                            {
                                direction = DashDirection.Upward;
                                forceDirection = Vector2.up;
                            }
                            else
                            {
                                direction = DashDirection.Downward;
                                forceDirection = Vector2.down;
                                shouldCheckGround = true;
                            }
                        }
                    }
                    break;

                default:
                    // With no input, the dash goes along the facing side.
                    if (input.Direction == Vector2.zero)
                    {
                        direction = DashDirection.Forward;
                        forceDirection = Vector2.right * physics.HorizontalDirection;
                        shouldCheckCeiling = false;
                        shouldCheckGround = true;
                    }
                    else if (input.Direction.y < 0f && physics.Grounded)
                    {
                        // Down-aimed input while grounded becomes a horizontal dash; an x under
                        // 0.1 in magnitude falls back to the facing side.
                        direction = DashDirection.Forward;
                        if (Mathf.Abs(input.Direction.x) < 0.1)
                        {
                            forceDirection = Vector2.right * controller.Physics.HorizontalDirection;
                        }
                        else
                        {
                            forceDirection = Vector2.right * input.Direction.x;
                        }
                        shouldCheckCeiling = false;
                        shouldCheckGround = true;
                    }
                    else
                    {
                        // The enum is only a snapped sector; the velocity keeps the exact angle of
                        // the raw input.
                        forceDirection = input.RawDirection.normalized;
                        direction = GetDirectionEnum(forceDirection);

                        switch (direction)
                        {
                            case DashDirection.UpwardForward:
                            case DashDirection.Upward:
                            case DashDirection.UpwardBackward:
                                shouldCheckCeiling = true;
                                shouldCheckGround = false;
                                break;

                            case DashDirection.DownwardBackward:
                            case DashDirection.Downward:
                            case DashDirection.DownwardForward:
                                shouldCheckCeiling = false;
                                shouldCheckGround = true;
                                break;

                            case DashDirection.Forward:
                            case DashDirection.Backward:
                                shouldCheckCeiling = false;
                                shouldCheckGround = true;
                                break;
                        }
                    }
                    break;
            }

            // To know if touching enemy
            var fov = controller.DashFieldOfView;
            // The cone origin is the mech position plus the view's local offset, and its reach is
            // DashDisplacement, the full dash length.
            var origin = (Vector2)controller.transform.position + (Vector2)fov.transform.localPosition;
            fov.FindVisibleTargets(origin, forceDirection, controller.NewSettings.DashDisplacement, controller.NewSettings.DashViewAngle, controller.NewSettings.DashTargetLayer, controller.NewSettings.DashObstacleLayer);

            // Redirect dash if aiming an enemy
            if (fov.visibleTargets.Count > 0)
            {
                // Aims from controller.Center at the first listed target, overriding the direction
                // and probe flags chosen above.
                forceDirection = ((Vector2)fov.visibleTargets[0].position - controller.Center).normalized;
                direction = GetDirectionEnum(forceDirection);
                
                // Set look direction
                if (Mathf.Sign(forceDirection.x) != Mathf.Sign(physics.HorizontalDirection))
                {
                    physics.HorizontalDirection *= -1f;
                    controller.NewVisual.UpdateHorizontalDirection();
                }

                shouldCheckCeiling = forceDirection.y > 0;
                shouldCheckGround = !shouldCheckCeiling;
            }
            
            // Constant speed that covers DashDisplacement in DashTime, e.g. 6 units over 0.2 s
            // gives 30 units per second.
            dashSpeed = controller.NewSettings.DashDisplacement / controller.NewSettings.DashTime;
            // Zero gravity keeps the path straight until End restores the configured scale.
            physics.GravityScale = 0f;
            physics.CurrentVelocity = dashSpeed * forceDirection;
            physics.Speed = dashSpeed;
            physics.CoyoteTimer = 0f;
            physics.GroundedGraceTimer = 0f;
            stateTimer = 0f;

            // Straight up and down have their own clips; every other direction uses the forward
            // clip with the sprite tilted.
            switch (direction)
            {
                case DashDirection.Upward:
                    controller.NewVisual?.CrossFade(controller.NewVisual.Clips.DashUpHash, 0);
                    break;

                case DashDirection.Downward:
                    controller.NewVisual?.CrossFade(controller.NewVisual.Clips.DashDownHash, 0);
                    break;

                default:
                    // When HorizontalDirection is negative, 180 is added: a dash along (-1, 0)
                    // gives 180 + 180 = 360, so no visible tilt, and (-0.71, 0.71) gives 315.
                    var directionAngle = Mathf.Atan2(forceDirection.y, forceDirection.x) * Mathf.Rad2Deg;
                    if (physics.HorizontalDirection < 0f)
                    {
                        directionAngle += 180;
                    }
                    controller.NewVisual.SpriteTransform.rotation = Quaternion.Euler(Vector3.forward * directionAngle);
                    controller.NewVisual?.CrossFade(controller.NewVisual.Clips.DashForwardHash, 0);
                    break;
            }

            // Radians measured against the facing side, since x is multiplied by
            // HorizontalDirection: facing -1 with (-0.71, 0.71) gives pi/4.
            initialAngle = Mathf.Atan2(forceDirection.y, forceDirection.x * physics.HorizontalDirection);
            controller.NewVisual.Particles?.RotateDash(initialAngle);
            controller.NewVisual.Particles?.PlayDash();
            controller.AudioHandler?.PlayDash();
            
            controller.NewVisual.SpritesTrail.Play();

            shooter?.Disable();
            base.Start();
        }

        public override void End()
        {
            hitBox?.Deactivate();
            controller.NewVisual.SpriteTransform.rotation = Quaternion.identity;
            physics.GravityScale = controller.NewSettings.GravityScale;
            // Half of the dash velocity carries over into the next state; Turbo records whether
            // dash is still held, and MechaTrail spawns afterimages only while it is set.
            physics.CurrentVelocity *= 0.5f;
            physics.LastDashTime = Time.time;
            physics.Turbo = input.HoldingDash;
            controller.NewVisual.SpritesTrail.Stop();
            // Drops the targets found in Start.
            controller.DashFieldOfView.visibleTargets.Clear();
            base.End();
        }

        public override void Update()
        {
            // Any frame where the facing flips scales Speed by DecelerationMultiplier.
            if (physics.HorizontalDirectionChanged)
            {
                physics.Speed *= controller.NewSettings.DecelerationMultiplier;
            }

            // Priority order: lock while grounded, then bounce, then the full timer, then the half
            // timer, and only before half time a buffered jump.
            if (input.HoldingLock && physics.Grounded)
            {
                ChangeState(controller.FallState);
            }
            else if (bounce)
            {
                ChangeState(controller.DashBounceState);
            }
            else if (stateTimer >= controller.NewSettings.DashTime)
            {
                if (input.HoldingGuard && controller.Stats.ShieldAvailable)
                {
                    ChangeState(controller.GuardState);
                    return;
                }

                if (physics.IsTouchingWallFull)
                {
                    if (physics.Grounded)
                    {
                        ChangeState(controller.IdleState);
                    }
                    else
                    {
                        // On a wall in the air, the dash becomes a climb unless both input and
                        // velocity point downward.
                        if (input.RawDirection.y >= 0f || physics.CurrentVelocity.y >= 0f)
                        {
                            ChangeState(controller.WallClimbState);
                        }
                        else
                        {
                            ChangeState(controller.WallSlideState);
                        }
                    }
                }
                else
                {
                    if (physics.Grounded)
                    {
                        if (direction == DashDirection.Downward)
                        {
                            ChangeState(controller.LandState);
                        }
                        else
                        {
                            ChangeState(input.Direction == Vector2.zero ? controller.BrakeState : controller.WalkState);
                        }
                    }
                    else
                    {
                        // An airborne Downward dash changes no state here, so it keeps falling at
                        // dashSpeed until it lands, hits a wall or bounces.
                        if (direction != DashDirection.Downward)
                        {
                            if (direction == DashDirection.Upward)
                            {
                                // An upward dash ends with Speed zeroed before the fall starts.
                                physics.Speed = 0f;
                            }

                            ChangeState(controller.FallState);
                        }
                    }
                }
            }
            else if (stateTimer >= controller.NewSettings.DashTime / 2)
            {
                // Between half and full time, touching a wall only ends the dash early when the
                // dash started from a wall slide.
                if (physics.IsTouchingWallFull)
                {
                    if (PreviousState is MechaWallClimbState)
                    {
                        
                    }
                    else if (PreviousState is MechaWallSlideState)
                    {
                        if (physics.Grounded)
                        {
                            ChangeState(controller.IdleState);
                        }
                        else
                        {
                            if (input.RawDirection.y >= 0.0f || physics.CurrentVelocity.y >= 0.0f)
                            {
                                ChangeState(controller.WallClimbState);
                            }
                            else
                            {
                                ChangeState(controller.WallSlideState);
                            }
                        }
                    }
                }
            }
            else
            {
                // A jump can cancel the dash only during its first half and while JumpCount is at
                // most MaxJumps.
                if (input.TryPeekCommand(out var command) && command == InputCommand.Jump && controller.Stats.JumpCount <= controller.NewSettings.MaxJumps)
                {
                    ChangeState(controller.JumpState, true);
                }
            }

            // Advanced after the checks, so the first Update sees 0.
            stateTimer = stateTimer + Time.deltaTime;
        }

        public override void FixedUpdate()
        {
            if (shouldCheckGround)
            {
                physics.CheckGround();
            }

            if (shouldCheckCeiling)
            {
                physics.CheckCeiling();
            }

            physics.CheckWall();
            // Writing the velocity every physics step keeps speed and direction fixed for the
            // whole dash.
            physics.CurrentVelocity = dashSpeed * forceDirection;
            
            if (physics.Grounded)
            {
                if (!resetDust)
                {
                    resetDust = true;
                    controller.NewVisual.DustTrailParticles.Play();
                }

                // The dust trail follows the mech on each grounded step.
                controller.NewVisual.DustTrailParticles.transform.position = controller.transform.position;
            }
        }

        private static DashDirection GetDirectionEnum(Vector2 direction)
        {
            // Shifting by 22.5 degrees centres each 45-degree sector on its axis and the wrap
            // keeps the angle in [0, 360), giving an index from 0 to 7: (0, 1) gives 112.5 and
            // Upward, (-0.71, -0.71) gives 247.5 and DownwardBackward.
            var angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            angle += 22.5f;
            if (angle < 0.0f) angle += 360.0f;
            var directionIndex = (int)(angle / 45);
            return (DashDirection)(directionIndex % 45);
        }

        public override string ToString()
        {
            // Reports the concrete class name.
            return GetType().Name;
        }
    }
}
