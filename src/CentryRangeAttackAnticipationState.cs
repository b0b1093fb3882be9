/*
 * Wind-up before a ranged attack. It stops the drone, fixes the target at the mecha's center, and
 * plays the melee anticipation clip and effect. It then turns the drone toward the target every
 * physics step. After RangeAttackAnticipationDuration seconds Update moves to the range attack
 * state, which fires at the mecha.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public class CentryRangeAttackAnticipationState : EntityState<CentryController, CentrySettingsScriptableObject, CentryPhysics, CentryStats>
    {
        private float _lerp;

        public CentryRangeAttackAnticipationState(StateMachine stateMachine, CentryController controller,
            CentrySettingsScriptableObject settings, CentryPhysics physics, CentryStats stats) : base(stateMachine,
            controller, settings, physics, stats)
        {
        }

        public override void Start()
        {
            Debug.Log("Range anticipation");
            _lerp = 0;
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
            if (_lerp >= 1)
            {
                ChangeState(controller.RangeAttackState);
            }
        }

        public override void FixedUpdate()
        {
            _lerp = Mathf.Clamp01(_lerp);

                Vector2 currentPosition = physics.Position;
                Vector2 direction = (controller.TargetPosition - currentPosition).normalized;
                float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                
                // A negative HorizontalDirection adds 180° so the facing stays aligned with the
                // target direction.
                if (physics.HorizontalDirection < 0)
                    angle += 180;

                // deltaTime·10 as the blend factor turns about 20% of the remaining angle per 0.02
                // s step.
                controller.transform.rotation = Quaternion.Lerp(controller.transform.rotation, Quaternion.Euler(Vector3.forward * angle),  Time.deltaTime * 10);
            

            // With a duration of 0.5 s and a 0.02 s step, progress reaches 1 after 25 steps.
            _lerp += Time.deltaTime / controller.NewSettings.RangeAttackAnticipationDuration;
        }
        
        
        public override string ToString()
        {
            return "CentryRangeAttackAnticipationState";
        }
    }
}
