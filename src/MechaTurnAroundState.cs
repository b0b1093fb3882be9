using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Grounded turn. The mech stops, plays the turn clip with the held turn-around sound, and
    /// after the clip walks on, stands or falls. On exit the turn counts as done, so Idle, Brake and
    /// Land do not send the mech straight back here.
    /// </summary>
    public sealed class MechaTurnAroundState : MechaState
    {
        private float stateTimer;

        public MechaTurnAroundState(StateMachine stateMachine, MechaController controller) : base(stateMachine,
            controller)
        {
        }

        public override void Start()
        {
            stateTimer = 0f;
            physics.Speed = 0f;
            physics.ResetHorizontalVelocity();

            controller.NewVisual.UpdateHorizontalDirection();
            controller.NewVisual.CrossFade(controller.NewVisual.Clips.TurnAroundHash, 0);
            controller.AudioHandler?.StartTurnAround();

            shooter?.Disable();

            base.Start();
        }

        public override void End()
        {
            // HorizontalDirectionChanged compares against PreviousHorizontalDirection, which input
            // only refreshes while held; clearing it here ends the turn.
            physics.PreviousHorizontalDirection = physics.HorizontalDirection;
            controller.AudioHandler?.StopTurnAround();
            base.End();
        }

        public override void Update()
        {
            // Reversing again mid-turn restarts the turn towards the new side.
            physics.UpdateHorizontalDirection();
            if (input.Direction.x != 0f && physics.HorizontalDirectionChanged)
            {
                stateTimer = 0f;
                controller.NewVisual.UpdateHorizontalDirection();
                controller.NewVisual.CrossFade(controller.NewVisual.Clips.TurnAroundHash, 0);
            }

            if (input.HoldingGuard && controller.Stats.ShieldAvailable)
            {
                ChangeState(controller.GuardState);
                return;
            }

            if (!physics.Grounded)
            {
                ChangeState(controller.FallState);
                return;
            }

            if (input.TryPeekCommand(out var command))
            {
                switch (command)
                {
                    case InputCommand.Dash when physics.CanDash:
                        ChangeState(controller.DashState, Dequeue);
                        return;
                    case InputCommand.Dodge when stats.CanDodge:
                        ChangeState(controller.DodgeState, Dequeue);
                        return;
                    case InputCommand.Jump when physics.Grounded:
                        ChangeState(controller.JumpState, Dequeue);
                        return;
                    case InputCommand.Melee:
                        ChangeState(controller.MeleeState, Dequeue);
                        return;
                }
            }

            float length = controller.NewVisual.Clips.TurnAroundLength;
            if (stateTimer >= length)
            {
                if (input.Direction.x != 0f && !input.HoldingLock &&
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
            controller.AudioHandler?.ChangeTurnAroundParameters(length > 0f ? stateTimer / length : 1f);
        }

        public override void FixedUpdate()
        {
            physics.CheckGround();
            physics.CheckWall();
            // Speed is zero and stop is set, so the mech stays in place during the turn.
            physics.UpdateSpeed(physics.CurrentVelocity, true);
        }

        public override string ToString()
        {
            return "MechaTurnAroundState";
        }
    }
}
