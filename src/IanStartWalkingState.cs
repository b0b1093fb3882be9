/*
 * Plays a left or right turn clip when the character starts moving and counts down that clip's
 * length. When the countdown ends it moves to the walk state, or to idle if horizontal input is
 * zero. FixedUpdate keeps running direction, ground and speed physics during the turn.
 */
namespace Melretec.EKP
{
    public sealed class IanStartWalkingState : IanState
    {
        private float _startingAnimationDuration;

        private bool _walkingTransitionEnded;

        public IanStartWalkingState(StateMachine stateMachine, IanController controller)
            : base(stateMachine, controller)
        { }

        public override void Start()
        {
            // A positive direction picks the right turn; zero or negative picks the left one.
            if (physics.HorizontalDirection > 0)
            {
                visual?.PlayTurnRight();
                // The countdown starts from the chosen clip's length, so the turn lasts about as
                // long as the clip.
                _startingAnimationDuration = settings.AnimationClips.TurnRightLength;
            }
            else
            {
                visual?.PlayTurnLeft();
                _startingAnimationDuration = settings.AnimationClips.TurnLeftLength;
            }

            // Cleared on every entry so an earlier finished turn cannot skip this one.
            _walkingTransitionEnded = false;

            base.Start();
        }

        public override void Update()
        {
            //Reducing 50% of the transition time so it won't feel so long, but still keeping the animation clips time.
            _startingAnimationDuration -= UnityEngine.Time.deltaTime * 0.5f;
            if (_startingAnimationDuration <= 0)
                _walkingTransitionEnded = true;

            if (_walkingTransitionEnded)
                ChangeState(controller.WalkState);

            if (input.Direction.x == 0)
                ChangeState(controller.IdleState);

            // Only while the turn is still running does a direction flip refresh the turn
            // animation.
            if (!_walkingTransitionEnded && physics.HorizontalDirectionChanged)
                visual?.UpdateTurn();

            _startingAnimationDuration -= UnityEngine.Time.deltaTime * 0.5f;
        }

        public override void FixedUpdate()
        {
            // The order is fixed: direction first, then ground collision, then speed, which gets
            // true and the current wall-contact flag.
            physics.UpdateHorizontalDirection();
            physics.HandleGroundCollision();
            physics.UpdateSpeed(true, physics.IsTouchingWall);
        }
    }
}
