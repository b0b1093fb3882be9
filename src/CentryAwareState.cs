/*
 * Holds the Centry still and facing the Mecha for a set time, then lets its brain choose what
 * comes next. Start turns pathfinding off, flips the sprite toward the Mecha, plays the aware
 * clip, and cancels gravity and velocity. Update then waits for the stored deadline.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class CentryAwareState : EntityState<CentryController, CentrySettingsScriptableObject, CentryPhysics, CentryStats>
    {
        private float _stateTime;

        public CentryAwareState(StateMachine stateMachine, CentryController controller, CentrySettingsScriptableObject settings, CentryPhysics physics, CentryStats stats)
            : base(stateMachine, controller, settings, physics, stats) { }

        public override void Start()
        {
            physics.EnablePathfinding(false);
            // The deadline is an absolute Time.time value. For example, entering at 12.0 with
            // AwareDuration 1.5 lets the brain decide from 13.5 on.
            _stateTime = Time.time + controller.NewSettings.AwareDuration;
            var direction = MechaController.Instance.Center - controller.Center;
            physics.HorizontalDirection = Mathf.Sign(direction.x);
            controller.Visual.FlipX((int)physics.HorizontalDirection);
            controller.Visual.CrossFade(controller.NewVisual.Clips.AwareHash, 0);
            physics.GravityScale = 0f;
            physics.ResetVelocity();
            base.Start();
        }

        public override void Update()
        {
            if (Time.time >= _stateTime)
            {
                // This is called on every frame past the deadline until the brain moves the
                // machine to another state.
                controller.Brain.EvaluateAwareBehaviour();
            }
        }

        public override string ToString()
        {
            return "CentryAwareState";
        }
    }
}
