/*
 * Wind-up before a melee attack. It stops the drone, fixes the target at the mecha's center, and
 * plays the anticipation clip and effect. After MeleeAnticipationDuration seconds it chooses the
 * follow-up. Chaser drones turn to face the target during the wind-up, then go to the dash state,
 * which reads the TargetPosition set here. Others go to the in-place swing.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class CentryMeleeAnticipationState: EntityState<CentryController, CentrySettingsScriptableObject, CentryPhysics, CentryStats>
    {
        float lerp;

        public CentryMeleeAnticipationState(StateMachine stateMachine, CentryController controller, CentrySettingsScriptableObject settings, CentryPhysics physics, CentryStats stats) : base(stateMachine, controller, settings, physics, stats)
        { }

        public override void Start()
        {
            lerp = 0;
            physics.EnablePathfinding(false);
            controller.NewVisual.CrossFade(controller.NewVisual.Clips.MeleeAnticipationHash, 0);
            controller.TargetPosition = MechaController.Instance.Center;
            physics.ResetVelocity();
            controller.NewVisual.PlayMeleeAnticipationVFX();
            base.Start();
        }

        public override void End()
        {
            base.End();
        }

        public override void Update()
        {
            base.Update();
            if (lerp >= 1)
            {
                if(controller.NewSettings.MeleeBehaviour == MeleeBehaviour.Chaser)
                    ChangeState(controller.MeleeState);
                else
                    ChangeState(controller.MeleeAnimationState);
            }
                
        }

        public override void FixedUpdate()
        {
            lerp = Mathf.Clamp01(lerp);

            if (controller.NewSettings.MeleeBehaviour == MeleeBehaviour.Chaser)
            {
                Vector2 currentPosition = physics.Position;
                Vector2 direction = (controller.TargetPosition - currentPosition).normalized;
                float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                // When HorizontalDirection is negative, 180° is added. A target straight left
                // gives atan2 180°, which becomes 360°, that is, no tilt.
                if (physics.HorizontalDirection < 0)
                    angle += 180;

                // Blending by deltaTime·10 closes about 20% of the gap per 0.02 s step rather than
                // snapping.
                controller.transform.rotation = Quaternion.Lerp(controller.transform.rotation, Quaternion.Euler(Vector3.forward * angle), Time.deltaTime * 10);
            }

            lerp += Time.deltaTime / controller.NewSettings.MeleeAnticipationDuration;
        }

        public override string ToString()
        {
            return "CentryMeleeAnticipationState";
        }
    }
}
