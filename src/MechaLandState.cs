/*
 * Plays the landing recovery. Start resets fall time, vertical velocity and jumps and disables the
 * shooter. Update lets a held guard, leaving the ground or a turn interrupt at once, opens command
 * input after LandTimeToReadInput and walking after LandTimeToWalk, and goes idle once the land
 * clip has run.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class MechaLandState : MechaState
    {
        private float stateTimer;

        public MechaLandState(StateMachine stateMachine, MechaController controller) : base(stateMachine, controller)
        {
        }

        public override void Start()
        {
            physics.ResetFallTime();
            physics.ResetVerticalVelocity();
            // Landing refills jumps, so the next jump counts as a ground jump.
            controller.Stats.JumpCount = 0;

            stateTimer = 0;

            controller.NewVisual.CrossFade(controller.NewVisual.Clips.LandHash, 0);
            controller.NewVisual.PlayDustGroundVFX();
            controller.AudioHandler?.PlayLand();

            shooter?.Disable();

            base.Start();
        }

        public override void Update()
        {
            if (input.HoldingGuard && controller.Stats.ShieldAvailable)
            {
                ChangeState(controller.GuardState, false);
                return;
            }

            if (!physics.Grounded)
            {
                ChangeState(controller.FallState, false);
                return;
            }

            if (physics.HorizontalDirectionChanged)
            {
                ChangeState(controller.TurnAroundState, false);
                return;
            }

            // TryPeekCommand is not called before LandTimeToReadInput, so commands pressed during
            // recovery stay queued until this window opens.
            if (stateTimer >= controller.NewSettings.LandTimeToReadInput && input.TryPeekCommand(out var command))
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
                        if (physics.Grounded)
                        {
                            ChangeState(controller.JumpState, Dequeue);
                            return;
                        }

                        break;
                    case InputCommand.Melee:
                        ChangeState(controller.MeleeState, Dequeue);
                        return;
                }
            }

            // Uses the same walk rule as idle, delayed by LandTimeToWalk.
            if (stateTimer >= controller.NewSettings.LandTimeToWalk && input.Direction.x != 0f && !input.HoldingLock &&
                !physics.IsWalkingTowardsWall(input.Direction.x))
            {
                ChangeState(controller.WalkState, false);
                return;
            }

            // This is the fallback exit: with, for example, a read time of 0.1, a walk time of
            // 0.15 and a 0.4 s clip, no input leads to idle after 0.4 s.
            if (stateTimer >= controller.NewVisual.Clips.LandLength)
            {
                ChangeState(controller.IdleState, false);
                return;
            }

            stateTimer += Time.deltaTime;
        }

        public override void FixedUpdate()
        {
            physics.CheckGround();
            physics.UpdateSpeed(physics.CurrentVelocity);

            // Aim lock freezes horizontal speed after UpdateSpeed has run.
            if (input.HoldingLock)
            {
                controller.Physics.Speed = 0f;
            }
        }

        public override string ToString()
        {
            return "MechaLandState";
        }
    }
}
