using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Sliding down a wall the mech faces. The fall is capped at WallSlideSpeed and the wall is
    /// checked every step, which keeps the wall coyote timer running for a wall jump after letting
    /// go. Leaves to WallJump, WallClimb, Land, or Fall when the wall ends or input pushes away.
    /// </summary>
    public sealed class MechaWallSlideState : MechaState
    {
        public MechaWallSlideState(StateMachine stateMachine, MechaController controller) : base(stateMachine,
            controller)
        {
        }

        public override void Start()
        {
            physics.GravityScale = controller.NewSettings.GravityScale;
            physics.Speed = 0f;

            shooter?.Enable();
            controller.NewVisual.CrossFade(controller.NewVisual.Clips.WallSlideHash, 0);
            controller.NewVisual.Particles?.PlayWallSlide();
            controller.AudioHandler?.StartWallSlide();

            base.Start();
        }

        public override void End()
        {
            controller.NewVisual.Particles?.StopWallSlide();
            controller.AudioHandler?.StopWallSlide();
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

            if (physics.Grounded)
            {
                ChangeState(controller.LandState);
                return;
            }

            // Wall ended, or input away from the wall.
            if (!physics.IsTouchingWallFull || input.Direction.x == -physics.WallTouchingDirection)
            {
                ChangeState(controller.FallState);
                return;
            }

            if (input.Direction.y > .25f)
            {
                ChangeState(controller.WallClimbState);
            }
        }

        public override void FixedUpdate()
        {
            physics.CheckGround();
            physics.CheckWall();

            // The setting's sign is not fixed, so it is used as a downward magnitude.
            Vector2 velocity = physics.CurrentVelocity;
            velocity.x = 0f;
            velocity.y = Mathf.Max(velocity.y, -Mathf.Abs(controller.NewSettings.WallSlideSpeed));
            physics.CurrentVelocity = velocity;
        }

        public override string ToString()
        {
            return "MechaWallSlideState";
        }
    }
}
