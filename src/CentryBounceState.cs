/*
 * Pushes the Centry off a nearby obstacle with one impulse, then switches to the cooldown state
 * once settings.CooldownTime has passed. Start saves the drag and sets the bounce gravity. End
 * puts the drag back and zeroes gravity, so the two must stay paired.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class CentryBounceState : EntityState<CentryController, CentrySettingsScriptableObject, CentryPhysics, CentryStats>
    {
        private float _stateTime;
        private float _initialDrag;

        public CentryBounceState(StateMachine stateMachine, CentryController controller, CentrySettingsScriptableObject settings, CentryPhysics physics, CentryStats stats)
            : base(stateMachine, controller, settings, physics, stats)
        {
        }

        public override void Start()
        {
            _initialDrag = physics.Drag;
            physics.GravityScale = settings.BounceGravityScale;
            physics.EnablePathfinding(false);
            // Forward is fixed to Vector2.right, and Mathf.Sign(0) returns 1. So the vertical ray
            // points up and the horizontal ray points right, each reaching 8 units on the obstacle
            // layer.
            var forward = Vector2.right;
            RaycastHit2D RaycastAux(Vector2 direction) => Physics2D.Raycast(physics.Position, direction, 8f, settings.ObstacleLayer);
            var verticalHit = RaycastAux(new Vector2(0f, Mathf.Sign(forward.y)));
            var horizontalHit = RaycastAux(new Vector2(Mathf.Sign(forward.x), 0f));
            // A hit above takes priority. Otherwise the direction is reflected off the horizontal
            // ray's normal. That normal is zero when the ray hit nothing, which leaves forward
            // unchanged.
            var bounceTrajectory = verticalHit ? Vector2.Reflect(forward, verticalHit.normal) : Vector2.Reflect(forward, horizontalHit.normal);
            physics.AddForce(bounceTrajectory * settings.BounceStrength, ForceMode2D.Impulse);
            _stateTime = settings.CooldownTime + Time.time;
            base.Start();
        }

        public override void End()
        {
            physics.GravityScale = 0f;
            physics.Drag = _initialDrag;
            base.End();
        }

        public override void Update()
        {
            if (Time.time >= _stateTime)
            {
                ChangeState(controller.CooldownState);
            }
        }

        public override void FixedUpdate()
        {
            if (physics.CurrentVelocity.y < 0f)
            {
                // Drag is removed only once the body moves downward, so only the rising part of
                // the bounce is damped.
                physics.Drag = 0f;
            }
        }

        public override string ToString()
        {
            return "CentryBounceState";
        }
    }
}
