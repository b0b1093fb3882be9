/*
 * Fires the drone's weapon at the mecha. Start stops movement and fires once; Update then follows
 * one of two timings. One-shot weapons fire RangeAttackRate shots spaced RangeAttackRateTime
 * apart, then wait one more interval before telling the brain. Other weapons keep running from the
 * first trigger until RangeAttackRateTime has passed, then are stopped. End always stops the
 * weapon.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public class CentryRangeAttackState : EntityState<CentryController, CentrySettingsScriptableObject, CentryPhysics, CentryStats>
    {
        private int rate;
        private float rateTimer;
        public CentryRangeAttackState(StateMachine stateMachine, CentryController controller, CentrySettingsScriptableObject settings,
            CentryPhysics physics, CentryStats stats) : base(stateMachine, controller, settings, physics, stats)
        {
        }

        public override void Start()
        {
            physics.EnablePathfinding(false);
            controller.TargetPosition = MechaController.Instance.Center;
            physics.ResetVelocity();
            // The shot fired in Start counts as the first, so rate starts at 1.
            rate = 1;
            rateTimer = 0f;
            TriggerWeapon();
            base.Start();
        }

        /// <summary>
        /// Each shot re-aims at the mecha's center and mirrors the weapon when HorizontalDirection
        /// is exactly -1.
        /// </summary>
        private void TriggerWeapon()
        {
            controller.NewVisual.SetTrigger(controller.NewVisual.Clips.FireOneShot);
            controller.NewVisual.PlayFireOneShotVFX(physics.HorizontalDirection == -1);
            controller.Weapon.SetTarget(MechaController.Instance.CenterTransform);
            controller.Weapon.Flip(physics.HorizontalDirection == -1);
            controller.Weapon.Trigger();
        }

        public override void End()
        {
            // A hit can end the attack early; the weapon stops with it.
            controller.Weapon.Stop();
            base.End();
        }

        public override void Update()
        {
            base.Update();

            if(controller.Weapon.IsOneShot)
            {
                OneShotUpdate();
                return;
            }

            rateTimer += Time.deltaTime;

            if (rateTimer >= controller.NewSettings.RangeAttackRateTime)
            {
                controller.Weapon.Stop();
                controller.Brain.OnRangeAttackFinished();
            }
        }

        public override string ToString()
        {
            return "CentryRangeAttackState";
        }

        private void OneShotUpdate()
        {
            // With RangeAttackRate 3 and RangeAttackRateTime 0.5, shots go out at about 0, 0.5 and
            // 1.0 s, and the brain is told at about 1.5 s. The timer is reset after each extra
            // shot.
            if (rate < controller.NewSettings.RangeAttackRate)
            {
                if (rateTimer >= controller.NewSettings.RangeAttackRateTime)
                {
                    rate++;
                    rateTimer = 0f;
                    TriggerWeapon();
                    return;
                }

                rateTimer += Time.deltaTime;
                return;
            }

            rateTimer += Time.deltaTime;

            if (rateTimer >= controller.NewSettings.RangeAttackRateTime)
            {
                controller.Brain.OnRangeAttackFinished();
            }
        }

    }
}
