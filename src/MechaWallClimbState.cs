using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Climbing up a wall the mech faces at WallClimbSpeed, without gravity. The climb lasts at
    /// least WallClimbMinTime and then goes on while up is held; without it the mech slides. At the
    /// top of the wall it falls, keeping the climb speed as a small hop.
    /// </summary>
    public sealed class MechaWallClimbState : MechaState
    {
        private float stateTimer;

        public MechaWallClimbState(StateMachine stateMachine, MechaController controller) : base(stateMachine,
            controller)
        {
        }

        public override void Start()
        {
            stateTimer = 0f;
            physics.GravityScale = 0f;
            physics.Speed = 0f;

            shooter?.Enable();
            controller.NewVisual.CrossFade(controller.NewVisual.Clips.WallClimbHash, 0);
            controller.NewVisual.Particles?.PlayWallClimb();

            base.Start();
        }

        public override void End()
        {
            physics.GravityScale = controller.NewSettings.GravityScale;
            controller.NewVisual.Particles?.StopWallClimb();
            base.End();
        }

        public override void Update()
        {
            // Facing is not updated here: the wall rays are cast along it.
            if (input.HoldingGuard && controller.Stats.ShieldAvailable)
            {
                ChangeState(controller.GuardState);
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
                    case InputCommand.Jump:
                        ChangeState(controller.WallJumpState, Dequeue);
                        return;
                    case InputCommand.Melee:
                        ChangeState(controller.MeleeState, Dequeue);
                        return;
                }
            }

            // Wall ended (top reached), or input away from the wall.
            if (!physics.IsTouchingWallFull || input.Direction.x == -physics.WallTouchingDirection)
            {
                ChangeState(controller.FallState);
                return;
            }

            if (stateTimer >= controller.NewSettings.WallClimbMinTime && input.Direction.y <= .25f)
            {
                ChangeState(controller.WallSlideState);
                return;
            }

            stateTimer += Time.deltaTime;
        }

        public override void FixedUpdate()
        {
            physics.CheckCeiling();
            physics.CheckWall();
            physics.CurrentVelocity = Vector2.up * Mathf.Abs(controller.NewSettings.WallClimbSpeed);
        }

        public override string ToString()
        {
            return "MechaWallClimbState";
        }
    }
}
