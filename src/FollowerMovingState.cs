/*
 * Runs the follower's moving state. Start enables movement and plays the running clip. Each frame
 * it drops through stair tops when heading down over stairs and faces the direction of travel. It
 * also picks the next state: idle when not following or when the remaining path is shorter than
 * the idle distance, and stairs when heading down over stairs, up from under them, or when it is
 * inside a stair volume with neither flag set. Each physics step it picks walking or running speed
 * from the straight-line distance to the target.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class FollowerMovingState : FollowerState
    {
        public FollowerMovingState(StateMachine stateMachine, FollowerController controller) : base(stateMachine, controller)
        {
        }

        public override void Start()
        {
            // Movement is allowed before the running clip starts, which undoes the CanMove = false
            // that the idle state sets when it stops.
            Pathfinder.CanMove = true;
            Visuals.PlayAnimation(Settings.AnimationClips.Running.NameHash);
            base.Start();
        }

        /// <summary>
        /// Same 0.1 vertical threshold as the idle state, so both states agree on when the follower
        /// counts as heading up or down stairs.
        /// </summary>
        private float deadzone = 0.1f;
        
        public override void Update()
        {
            if (Pathfinder.FollowerFlags.OverStairs && Pathfinder.Direction.y < -deadzone)
            {
                Pathfinder.DisableStairTop();
            }
            
            Visuals.UpdateFacingDirection();

            // This branch does not return, so the stairs and distance checks below still run in
            // the same frame and can request another state after the idle request.
            if (!Controller.Following)
            {
                ChangeState(Controller.IdleState);
            }

            if(Pathfinder.FollowerFlags.OverStairs && Pathfinder.Direction.y < -deadzone)
            {
                ChangeState(Controller.StairsState);
                return;
            }
            
            if(Pathfinder.FollowerFlags.UnderStairs && Pathfinder.Direction.y > deadzone)
            {
                ChangeState(Controller.StairsState);
                return;
            }

            // This catches a follower already inside a stair volume without being at its top or
            // bottom edge, whatever its vertical direction.
            if (Pathfinder.FollowerFlags.InStairs && !Pathfinder.FollowerFlags.UnderStairs && !Pathfinder.FollowerFlags.OverStairs)
            {
                ChangeState(Controller.StairsState);
                return;
            }
            
            if (Pathfinder.RemainingPathLenght() < Settings.IdleDistance)
            {
                ChangeState(Controller.IdleState);
            }

        }

        public override void FixedUpdate()
        {
            // The choice uses straight-line distance, not path length. With the defaults
            // (RunningDistance 20, walking 5, running 7), a target 12 units away targets 5 and one
            // 25 units away targets 7.
            if (Pathfinder.DistanceToTarget() < Settings.RunningDistance)
            {
                Pathfinder.UpdateSpeed(Settings.WalkingSpeed);
            }
            else
            {
                Pathfinder.UpdateSpeed(Settings.RunningSpeed);
            }
        }
        
    }
}
