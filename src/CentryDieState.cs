/*
 * Plays a drone's death. It stops pathfinding, cuts speed to a quarter, and switches off gravity
 * and the hurt box. It picks the death clip from the damage type stored by SetDamageType, which
 * callers set before changing to this state. Update counts time and fires the explosion effect
 * once, a quarter of the way through the clip. It destroys the drone's GameObject when the clip's
 * length has passed.
 */
using DG.Tweening;
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class CentryDieState : EntityState<CentryController, CentrySettingsScriptableObject, CentryPhysics, CentryStats>
    {
        float stateTime;
        float duration;
        bool explode;

        public CentryDieState(StateMachine stateMachine, CentryController controller, CentrySettingsScriptableObject settings, CentryPhysics physics, CentryStats stats) : base(stateMachine, controller, settings, physics, stats)
        { }

        public override void Start()
        {
            physics.EnablePathfinding(false);
            physics.CurrentVelocity *= 0.25f;
            physics.GravityScale = 0;
            stateTime = 0;
            explode = false;
            controller.transform.rotation = Quaternion.identity;

            // Timing is taken from the death clip's length, so the object lives exactly as long as
            // that clip. A melee kill plays the cut variant.
            bool cut = damageType == DamageType.Melee;
            duration = cut ? controller.NewVisual.Clips.DeathByCutLength : controller.NewVisual.Clips.DeathLength;
            controller.Visual.CrossFade(cut ? controller.NewVisual.Clips.DeathByCutHash : controller.NewVisual.Clips.DeathHash, 0);
            controller.NewVisual.PlayHitVFX(controller.Center, Quaternion.identity);
            controller.HurtBox.gameObject.SetActive(false);
            base.Start();
        }

        public override void Update()
        {
            stateTime += Time.deltaTime;
            // For a 2 s death clip, the explosion fires once stateTime passes 0.5 s; the explode
            // flag keeps it to a single burst.
            float explosionTime = duration * 0.25f;

            if (stateTime > explosionTime && !explode)
            {
                explode = true;
                controller.NewVisual.PlayExplosionVFX(controller.Center, Quaternion.identity);
            }

            if (stateTime < duration)
                return;

            // Reached on the first frame whose accumulated time is at least the clip length.
            GameObject.Destroy(controller.gameObject);
        }

        private DamageType damageType;

        public void SetDamageType(DamageType damageType)
        {
            this.damageType = damageType;
        }

        public override string ToString()
        {
            return "CentryDieState";
        }
    }
}
