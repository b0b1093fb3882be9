/*
 * Pushes a drone away after a hit with constant deceleration, then sends it straight to the chase
 * state without asking the brain. SetKnockback must be called before the state starts, since Start
 * uses the direction and initial speed it stores.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public class CentryKnockbackState : EntityState<CentryController, CentrySettingsScriptableObject, CentryPhysics, CentryStats>
    {
        Vector3 direction;
        float velocity;
        float initialVelocity;
        float acceleration;
        float lerp;
        public CentryKnockbackState(StateMachine stateMachine, CentryController controller, CentrySettingsScriptableObject settings, CentryPhysics physics, CentryStats stats) : base(stateMachine, controller, settings, physics, stats)
        { }

        public override void Start()
        {
            physics.EnablePathfinding(false);

            lerp = 0;

            controller.transform.rotation = Quaternion.identity;
            controller.NewVisual.SetTrigger(controller.NewVisual.Clips.KnockbackHash);
            physics.CurrentVelocity = initialVelocity * direction;
            controller.NewVisual.PlayHitVFX(controller.Center, Quaternion.identity);
        }

        public override void Update()
        {
            if (lerp >= 1)
                stateMachine.ChangeState(controller.ChaseState);
        }

        public override void FixedUpdate()
        {
            lerp = Mathf.Clamp01(lerp);
            velocity += acceleration * Time.deltaTime;
            physics.CurrentVelocity = velocity * direction;
            // Progress reaches 1 after KnockbackDuration seconds, the same moment the velocity
            // reaches zero.
            lerp += Time.deltaTime / controller.NewSettings.KnockbackDuration;
        }

        public void SetKnockback(Vector3 direction)
        {
            this.direction = direction;
            // Starting at twice the average speed and slowing linearly to zero covers exactly
            // KnockbackDisplacement in KnockbackDuration. With displacement 2 and duration 0.5,
            // speed starts at 8 and acceleration is -16, giving 8·0.5/2 = 2 units.
            initialVelocity = 2 * (controller.NewSettings.KnockbackDisplacement / controller.NewSettings.KnockbackDuration);
            acceleration = -initialVelocity / controller.NewSettings.KnockbackDuration;
            velocity = initialVelocity;
        }
    }
}
