/*
 * Landing behaviour. Entry clears vertical velocity, plays a walk animation facing the current
 * direction and plays the land sound. The state then holds for about the length of the left
 * landing clip before choosing stairs, idle or walk from the input.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class IanLandState : IanState
    {
        /// <summary>
        /// Seconds spent in this state, reset to zero on every entry.
        /// </summary>
        private float _stateTimer;

        public IanLandState(StateMachine stateMachine, IanController controller) : base(stateMachine, controller)
        {
        }

        public override void Start()
        {
            base.Start();

            // Reset velocity when landing
            physics.ResetVerticalVelocity();
            
            // Reset state timer
            _stateTimer = 0;
            
            // Play appropriate animation based on facing direction
            if (physics.HorizontalDirection > 0)
            {
                // A direction of zero or less plays the left animation.
                visual?.PlayWalkRight();
            }
            else
            {
                visual?.PlayWalkLeft();
            }
            
            // Play land sound effect
            controller.AudioHandler?.PlayLand();
        }

        public override void Update()
        {
            physics.UpdateHorizontalDirection();
            // The timer advances by half a frame before the check and half after it, so the check
            // sees the time minus half a frame; at 60 fps it compares previous time plus about
            // 0.008 s.
            _stateTimer += Time.deltaTime * 0.5f;

            // Transition after landing animation completes
            if (_stateTimer > settings.AnimationClips.LandLeftLength)
            {
                // The same clip length is used whichever way the character faces. No return
                // follows a change, so the rest of Update still runs in that frame.
                if (physics.OnStairs && input.Direction.y > 0.5f)
                {
                    ChangeState(controller.StairsState);
                }
                else if (input.Direction.x == 0)
                {
                    ChangeState(controller.IdleState);
                }
                else
                {
                    ChangeState(controller.WalkState);
                }
            }

            _stateTimer += Time.deltaTime * 0.5f;
            
            // Update walking animation
            visual?.UpdateWalk();
        }

        public override void FixedUpdate()
        {
            physics.HandleGroundCollision();
            physics.UpdateSpeed(true, false);
        }
    }
}
