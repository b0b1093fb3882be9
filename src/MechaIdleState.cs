/*
 * Keeps the mecha standing still. Start zeroes velocity and speed and refills jumps. Update moves
 * to guard, fall, turn-around, a queued command or walk, in that priority. FixedUpdate keeps
 * horizontal velocity at zero while passing the lock flag to UpdateSpeed.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class MechaIdleState : MechaState
    {
        public MechaIdleState(StateMachine stateMachine, MechaController controller) : base(stateMachine, controller)
        {
        }

        public override void Start()
        {
            physics.ResetVelocity();
            physics.Speed = 0f;
            // Resetting JumpCount here is what gives the next jump from idle a count of 1 in
            // JumpState.
            controller.Stats.JumpCount = 0;
            shooter?.Enable();
            controller.NewVisual.CrossFade(controller.NewVisual.Clips.IdleHash, 0);

            base.Start();
        }

        public override void Update()
        {
            // Facing follows input here only while lock is held, so the mecha can face either way
            // in place.
            if (input.HoldingLock)
            {
                physics.UpdateHorizontalDirection();
                controller.NewVisual.UpdateHorizontalDirection();
            }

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

            // Without lock, a direction change goes through TurnAroundState instead of straight to
            // walking.
            if (physics.HorizontalDirectionChanged && !input.HoldingLock )
            {
                ChangeState(controller.TurnAroundState, false);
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

            // Walking needs horizontal input, no lock, and no wall in that direction, so pressing
            // into a wall keeps the mecha idle.
            if (input.Direction.x != 0f && !input.HoldingLock  && !physics.IsWalkingTowardsWall(input.Direction.x))
            {
                ChangeState(controller.WalkState, false);
                return;
            }
        }

        public override void FixedUpdate()
        {
            physics.CheckGround();
            physics.CheckWall();
            physics.ResetHorizontalVelocity();
            physics.UpdateSpeed(physics.CurrentVelocity, input.HoldingLock);
        }

        public override string ToString()
        {
            return "MechaIdleState";
        }
    }
}
