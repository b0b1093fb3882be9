using UnityEngine;
namespace Melretec.EKP
{
    /// <summary>
    /// Stair climbing state for a follower; it zeroes gravity while active and hands control back
    /// to the moving or idle state once the follower is off the stairs or done climbing.
    /// </summary>
    public sealed class FollowerStairsState : FollowerState
    {
        // if the follower is ignoring the path then manually move it in the right direction(used to move in stairs or over gaps)
        private bool ignoringPath;
        private Vector2 movingDirection;
        /// <summary>
        /// Tolerance on the path direction's vertical part, so small vertical wobble near the end
        /// of a flight does not count as still climbing.
        /// </summary>
        private float deadzone = 0.2f;
        public FollowerStairsState(StateMachine stateMachine, FollowerController controller) : base(stateMachine, controller) { }

        /// <summary>
        /// Gravity is switched off here so the follower can move vertically along the stairs; End
        /// restores it.
        /// </summary>
        public override void Start()
        {
            Pathfinder.CanMove = true;
            Pathfinder.ChangeGravity(0f);
            base.Start();
        }
        public override void Update()
        {
            // the stairs state updates the animation speed manually since it has two types of animations(down and up)
            Visuals.UpdateFacingDirection(false);
            UpdateStairsVisuals();
            // if no longer following go to idle, if standing on the floor go to walking
            if (!Controller.Following)
            {
                ChangeState(Controller.IdleState);
                return;
            }
            // if by the time the path is finished the follower didn't get to the neeeded surface go back to walking
            if (Pathfinder.FollowerFlags.UnderStairs && Pathfinder.Direction.y <= deadzone)
            {
                // Below the stairs while the path no longer points clearly upward means the climb
                // is over.
                ChangeState(Controller.MovingState);
                return;
            } else if (Pathfinder.FollowerFlags.OverStairs && Pathfinder.Direction.y >= -deadzone)
            {
                // Above the stairs while the path no longer points clearly downward means the
                // descent is over.
                ChangeState(Controller.MovingState);
                return;
            } else if (!Pathfinder.FollowerFlags.InStairs)
            {
                ChangeState(Controller.MovingState);
                return;
            }
        }
        public override void FixedUpdate()
        {
            // Reset every physics tick, so manual movement only lasts while one of the branches
            // below sets it again.
            ignoringPath = false;
            Pathfinder.CanMove = true;
            // if the follower has grid points left keep following the grid
            if (Pathfinder.RemainingPathLenght() > 2)
            {
                // if the follower is further away then x then it should run else it will walk
                if (Pathfinder.DistanceToTarget() > Settings.RunningDistance)
                    Pathfinder.UpdateSpeed(Settings.RunningSpeed * Settings.StairsSpeedMultiplier);
                else
                    Pathfinder.UpdateSpeed(Settings.WalkingSpeed * Settings.StairsSpeedMultiplier);
            }
            else
            {
                // With two or fewer path points left the follower is treated as arrived and stops
                // before any manual nudge is applied.
                Pathfinder.UpdateSpeed(0);
                // we update the speed is to ensure that all low speed factors are excluded before comparing
                if (Pathfinder.CurrentSpeed < 0.01f)
                    Pathfinder.UpdateSpeed(0, true);
                // if the follower has reached the target and the target is in stairs but the follower isnt then manually move in the right direction
                if (!Pathfinder.FollowerFlags.OverStairs && !Pathfinder.FollowerFlags.UnderStairs && Pathfinder.CurrentTargetFlags.OverStairs)
                {
                    Pathfinder.UpdateSpeed(Settings.WalkingSpeed * Settings.StairsSpeedMultiplier);
                    // The target is above the stairs but the follower is on neither end, so it is
                    // pushed up, ignoring the path.
                    movingDirection = Vector2.up;
                    Pathfinder.MoveInDirection(movingDirection);
                    ignoringPath = true;
                }
                else if (!Pathfinder.FollowerFlags.OverStairs && !Pathfinder.FollowerFlags.UnderStairs && Pathfinder.CurrentTargetFlags.UnderStairs)
                {
                    Pathfinder.UpdateSpeed(Settings.WalkingSpeed * Settings.StairsSpeedMultiplier);
                    movingDirection = Vector2.down;
                    Pathfinder.MoveInDirection(movingDirection);
                    ignoringPath = true;
                }
                // if this follower isnt in stairs but the target is requires to check the direction to know which stair to move to.
                else if (Pathfinder.FollowerFlags.InStairs && !Pathfinder.FollowerFlags.OverStairs && !Pathfinder.FollowerFlags.UnderStairs && Pathfinder.CurrentTargetFlags.IsGrounded)
                {
                    // The direction's sign picks the flight: a negative y moves down, while zero
                    // or positive moves up.
                    movingDirection = new Vector2(0, Pathfinder.Direction.y < 0 ? -1 : 1);
                    Pathfinder.UpdateSpeed(Settings.WalkingSpeed * Settings.StairsSpeedMultiplier);
                    Pathfinder.MoveInDirection(movingDirection);
                    ignoringPath = true;
                }
            }
        }
        /// <summary>
        /// Restores the gravity that Start zeroed, so every exit path from this state must pass
        /// through End.
        /// </summary>
        public override void End()
        {
            Pathfinder.ResetGravity();
            base.End();
        }
        // plays the right animation for the stairs based on the direction the it is moving to work
        private void UpdateStairsVisuals()
        {
            // Exact zero check; speed is forced to zero in FixedUpdate once it drops below 0.01.
            if (Pathfinder.CurrentSpeed == 0)
                Visuals?.UpdateIdle(Settings.AnimationClips.Idle);
            else if (ignoringPath)
            {
                // When moving by hand the chosen direction drives the clip, because the visual
                // direction may not follow the path.
                if (movingDirection.y > 0)
                    Visuals?.PlayAnimation(Settings.AnimationClips.UpStairs.NameHash);
                else
                    Visuals?.PlayAnimation(Settings.AnimationClips.DownStairs.NameHash);
            }
            else
            {
                // A null Visuals makes this comparison false, which falls through to the down
                // clip.
                if (Visuals?.VerticalDirection > 0)
                    Visuals?.PlayAnimation(Settings.AnimationClips.UpStairs.NameHash);
                else
                    Visuals?.PlayAnimation(Settings.AnimationClips.DownStairs.NameHash);
            }
        }
    }
}
