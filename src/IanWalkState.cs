/*
 * Walks the character left or right. Each frame it checks exits in priority order and otherwise
 * updates the walk animation. Each physics step it updates direction, ground contact and speed,
 * and can also drop through a platform or move down stairs.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class IanWalkState : IanState
    {
        public IanWalkState(StateMachine stateMachine, IanController controller)
        : base(stateMachine, controller)
        { }

        public override void Start()
        {
            base.Start();

            // A positive direction picks the right walk clip; zero or negative picks the left one.
            if (physics.HorizontalDirection > 0)
            {
                visual?.PlayWalkRight();
            }
            else
            {
                visual?.PlayWalkLeft();
            }
        }

        public override void Update()
        {
            // Stairs need vertical input beyond 0.5 either way, and jumping is blocked while
            // fall-platform is held. A direction flip turns around only above
            // TurnAroundVelocityThreshold. Slower flips fall through to the idle check or keep
            // walking.
            if (physics.OnStairs && input.Direction.y > 0.5f)
                ChangeState(controller.StairsState);
            else if (physics.OverStairs && input.Direction.y < -0.5f)
                ChangeState(controller.StairsState);
            else if (!input.HoldingFallPlatform && input.PressingJump && physics.OnCoyoteTime)
                ChangeState(controller.JumpState);
            else if (!physics.Grounded)
                ChangeState(controller.FallState);
            else if (physics.HorizontalDirectionChanged && Mathf.Abs(physics.CurrentVelocity.x) > settings.TurnAroundVelocityThreshold)
                ChangeState(controller.TurnAroundState);
            else if (Mathf.Abs(physics.CurrentVelocity.x) <= settings.IdleVelocityThreshold)
                ChangeState(controller.IdleState);
            else
                visual?.UpdateWalk();
        }

        public override void FixedUpdate()
        {
            physics.UpdateHorizontalDirection();
            physics.HandleGroundCollision();
            physics.UpdateSpeed(true, physics.IsTouchingWall);

            // This is called on every physics step for as long as the input is held.
            if (input.HoldingFallPlatform)
                physics.FallThroughPlatform();

            // Any downward input below zero moves the body down stairs here. Entering the stairs
            // state needs input below -0.5.
            if (physics.OverStairs && input.Direction.y < 0)
                physics.MoveDownStairs();
        }
    }
}
