/*
 * Stuns a drone, as entered after its melee is parried. Velocity and rotation are reset and the
 * stun trigger and hit effect play. After StunDuration seconds the brain is told, with wasStun
 * true, that the reaction is over.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class CentryStunState : EntityState<CentryController, CentrySettingsScriptableObject, CentryPhysics, CentryStats>
    {
        float lerp;

        public CentryStunState(StateMachine stateMachine, CentryController controller, CentrySettingsScriptableObject settings, CentryPhysics physics, CentryStats stats) : base(stateMachine, controller, settings, physics, stats)
        { }

        public override void Start()
        {
            physics.EnablePathfinding(false);
            lerp = 0;

            controller.NewVisual.SetTrigger(controller.NewVisual.Clips.StunHash);
            controller.transform.rotation = Quaternion.identity;
            physics.CurrentVelocity = Vector3.zero;
            controller.NewVisual.PlayHitVFX(controller.Center, Quaternion.identity);
        }

        public override void Update()
        {
            // Tested before the increment, so the brain call comes one frame after progress
            // reaches 1.
            if (lerp >= 1)
                controller.Brain.OnDamageReceivedFinished(true);
            lerp += Time.deltaTime / controller.NewSettings.StunDuration;
        }

        public override string ToString()
        {
            return "CentryStunState";
        }
    }
}
