/*
 * Freezes a drone briefly after it is hit. Velocity and rotation are reset and the hit-stop
 * trigger and hit effect play. After HitStopDuration seconds the brain is told the damage reaction
 * is over.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public class CentryHitStopState : EntityState<CentryController, CentrySettingsScriptableObject, CentryPhysics, CentryStats>
    {
        float lerp;

        public CentryHitStopState(StateMachine stateMachine, CentryController controller, CentrySettingsScriptableObject settings, CentryPhysics physics, CentryStats stats) : base(stateMachine, controller, settings, physics, stats)
        { }

        public override void Start()
        {
            physics.EnablePathfinding(false);
            lerp = 0;

            controller.NewVisual.SetTrigger(controller.NewVisual.Clips.HitStopHash);
            controller.transform.rotation = Quaternion.identity;
            physics.CurrentVelocity = Vector3.zero;
            controller.NewVisual.PlayHitVFX(controller.Center, Quaternion.identity);
        }

        public override void Update()
        {
            // The check runs before the increment, so the brain is called on the frame after
            // progress reaches 1.
            if (lerp >= 1)
                controller.Brain.OnDamageReceivedFinished();

            lerp += Time.deltaTime / controller.NewSettings.HitStopDuration;
        }
    }
}
