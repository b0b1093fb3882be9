/*
 * Stair movement for the character. Entry turns gravity off. Each physics step drives movement
 * along the stairs, capped at settings.StairsMaxSpeed, and zeroes horizontal velocity at a stair
 * edge. Each frame checks whether the character has left the stairs or stepped down onto ground,
 * choosing fall, idle or walk. End sets gravity back to the configured scale.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class IanStairsState : IanState
    {
        public IanStairsState(StateMachine stateMachine, IanController controller) : base(stateMachine, controller)
        {
        }

        public override void Start()
        {
            base.Start();
            
            // Disable gravity while on stairs
            physics.GravityScale = 0;
        }

        public override void Update()
        {
            physics.UpdateHorizontalDirection();
            physics.UpdateVerticalDirection();
            
            // Check for exit conditions
            if (!physics.OnStairs)
            {
                // Once off the stairs, airborne takes priority and leads to the fall state; only a
                // grounded character picks idle or walk from horizontal input.
                if (!physics.Grounded)
                {
                    ChangeState(controller.FallState);
                }
                else if (input.Direction.x == 0)
                {
                    ChangeState(controller.IdleState);
                }
                else
                {
                    ChangeState(controller.WalkState);
                }

                return;
            }

            // Check if moving downward off the stairs
            if (physics.Grounded && input.Direction.y < -0.5f && !physics.OverStairs)
            {
                // This covers reaching ground while still counted as on stairs: the input must
                // point down past -0.5 and OverStairs must be false.
                if (input.Direction.x == 0)
                {
                    ChangeState(controller.IdleState);
                }
                else
                {
                    ChangeState(controller.WalkState);
                }

                return;
            }
            
            // Update animations
            visual?.UpdateStairs();
        }

        public override void FixedUpdate()
        {
            // Move along stairs
            physics.UpdateStairsMovement(settings.StairsMaxSpeed, false);
            
            // If at the edge of stairs, stop horizontal movement
            if (physics.OnStairsEdge())
            {
                // Only the x component is cleared, so vertical stair movement set by
                // UpdateStairsMovement is kept.
                physics.CurrentVelocity = new Vector2(0, physics.CurrentVelocity.y);
            }
        }

        public override void End()
        {
            // Gravity is set to settings.GravityScale rather than to the value it had before
            // Start.
            base.End();
            
            // Reset gravity
            physics.GravityScale = settings.GravityScale;
        }

        /// <summary>
        /// Picks an animation from the current state. A grounded character walks on any nonzero
        /// horizontal velocity and idles otherwise, while an airborne one plays the stairs
        /// animation.
        /// </summary>
        public void UpdateAnimations()
        {
            var isMoving = Mathf.Abs(physics.CurrentVelocity.x) > 0;
            
            if (physics.Grounded)
            {
                if (isMoving)
                {
                    visual?.UpdateWalk();
                }
                else
                {
                    visual?.UpdateIdle();
                }
            }
            else
            {
                visual?.UpdateStairs();
            }
        }
    }
}
