/*
 * Plays the turn-around animation and sound on entry, then counts time up against the animation's
 * current duration. Until that time passes, a further direction flip refreshes the turn and, at
 * speeds above 5, restarts the timer. Once it passes, the next state is chosen by priority:
 * stairs, jump, fall, another turn-around, walk, then idle.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class IanTurnAroundState : IanState
    {
        private float _stateTimer;
        private const float START_ACCELERATING_THRESHOLD = 0.7f;
        public IanTurnAroundState(StateMachine stateMachine, IanController controller)
        : base(stateMachine, controller)
        { }

        public override void Start()
        {
            visual?.UpdateTurnAround();
            // The timer counts up from zero on every entry.
            _stateTimer = 0;
            controller.AudioHandler?.PlayTurnAround();
            base.Start();
        }

        public override void Update()
        {
            _stateTimer += UnityEngine.Time.deltaTime;
            // If visual is null, the lifted comparison is always false, so the state never leaves
            // through this branch. With a 0.5 s duration and 0.02 s frames, it exits after about
            // 25 to 26 frames.
            if (_stateTimer > visual?.CurrentAnimationDuration)
            {
                // Only the first matching condition applies, so stairs input wins over jumping and
                // falling.
                if (physics.OnStairs && input.Direction.y > 0.5f)
                    ChangeState(controller.StairsState);

                else if (input.PressingJump && physics.OnCoyoteTime)
                    ChangeState(controller.JumpState);

                else if (!physics.Grounded)
                    ChangeState(controller.FallState);

                else if (physics.HorizontalDirectionChanged)
                    ChangeState(controller.TurnAroundState);

                else if (input.Direction.x != 0)
                    ChangeState(controller.WalkState);

                else if (input.Direction.x == 0)
                    ChangeState(controller.IdleState);
            }
            else if (physics.HorizontalDirectionChanged)
            {
                visual?.UpdateTurnAround();
                // At speeds of 5 or below the timer keeps running, so the refreshed turn still
                // ends on the original schedule.
                if (physics.Speed > 5f)
                    _stateTimer = 0;
            }
        }

        public override void FixedUpdate()
        {
            physics.UpdateHorizontalDirection();
            physics.HandleGroundCollision();
            // Unlike the walk states, false is always passed as the second speed argument instead
            // of the wall-contact flag.
            physics.UpdateSpeed(true, false);
        }
    }
}
