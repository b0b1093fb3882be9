/*
 * Runs the follower's idle state. Each frame it keeps the idle clip looping and the sprite facing
 * the path direction. While the controller is following, it hands off to the stairs state when
 * heading down from above stairs or up from below them. Otherwise it hands off to the moving state
 * once the remaining path is longer than the idle distance. Each physics step it eases the speed
 * toward zero, then grips the surface and blocks movement, and End releases the grip.
 */
using UnityEngine;
namespace Melretec.EKP
{
    public sealed class FollowerIdleState : FollowerState
    {
        public FollowerIdleState(StateMachine stateMachine, FollowerController controller) : base(stateMachine, controller)
        {
        }
        
        public override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// The vertical direction must pass 0.1 in either sign to count as heading up or down, so
        /// near-level motion never triggers the stairs checks below.
        /// </summary>
        private float deadzone = 0.1f;
        
        public override void Update()
        {
            // This runs before the Following check, so a follower standing over stairs and
            // pointing down drops through the stair top even when it is not following.
            if (Pathfinder.FollowerFlags.OverStairs && Pathfinder.Direction.y < -deadzone)
            {
                Pathfinder.DisableStairTop();
            }
         
            Visuals.UpdateIdle(Settings.AnimationClips.Idle);
            Visuals.UpdateFacingDirection();

            // Animation and facing above still update when not following; only the state changes
            // below depend on it.
            if (!Controller.Following)
            {
                return;
            }
            
            if (Pathfinder.FollowerFlags.OverStairs && Pathfinder.Direction.y < -deadzone)
            {
                ChangeState(Controller.StairsState);
                return;
            }
            
            if(Pathfinder.FollowerFlags.UnderStairs && Pathfinder.Direction.y > deadzone)
            {
                ChangeState(Controller.StairsState);
                return;
            }

            // A remaining path exactly equal to IdleDistance keeps the idle state, because the
            // moving state leaves only on strictly less.
            if (Pathfinder.RemainingPathLenght() > Settings.IdleDistance)
            {
                ChangeState(Controller.MovingState);
            }
            
        }

        public override void FixedUpdate()
        {
            // The grip and CanMove = false take effect only once UpdateSpeed has brought the speed
            // to exactly zero; until then each step keeps easing toward zero.
            if (Pathfinder.CurrentSpeed == 0)
            {
                Pathfinder.GripSurface(true);
                Pathfinder.CanMove = false;
            }
            else
            {
                Pathfinder.UpdateSpeed(0);
            }
        }

        public override void End()
        {
            // The grip set while stopped is released here, so whichever state comes next starts
            // free to move.
            Pathfinder.GripSurface(false);
            base.End();
        }
        
    }
}
