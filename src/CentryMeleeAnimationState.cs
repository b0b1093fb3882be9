/*
 * Plays an in-place melee swing. Start zeroes velocity, plays the melee clip and hands this object
 * to the hit box as its attack handler; End deactivates the hit box. Progress reaches 1 after the
 * clip's length, and then the brain is told the attack ended. A kamikaze drone that has hit
 * something instead explodes and dies a quarter of the way through the clip.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class CentryMeleeAnimationState : EntityState<CentryController, CentrySettingsScriptableObject, CentryPhysics, CentryStats>, IAttackHandler
    {
        float lerpTime;
        float duration;
        bool hitTarget;

        AttackInfo attackInfo;

        public CentryMeleeAnimationState(StateMachine stateMachine, CentryController controller, CentrySettingsScriptableObject settings, CentryPhysics physics, CentryStats stats) : base(stateMachine, controller, settings, physics, stats)
        {
            // Built once, so DamageAmount is the MeleeDamage value at construction; only
            // HitDirection changes per hit.
            attackInfo = new AttackInfo
            {
                Attacker = controller.transform,
                DamageType = DamageType.Melee,
                DamageAmount = controller.NewSettings.MeleeDamage
            };
        }

        public override void Start()
        {
            lerpTime = 0f;
            hitTarget = false;
            physics.CurrentVelocity = Vector3.zero;
            controller.NewVisual.CrossFade(controller.NewVisual.Clips.MeleeHash, 0);
            duration = controller.NewVisual.Clips.MeleeLength;
            hitBox?.SetHandlerAndActivate(this);
            base.Start();
        }

        public override void End()
        {
            hitBox?.Deactivate();
            base.End();
        }

        public override void Update()
        {
            if (hitTarget && controller.Brain.IsKamikaze && lerpTime >= 0.25f)
            { 
                    var eulerAngles = controller.transform.rotation.eulerAngles;
                    controller.NewVisual.PlayExplosionVFX(controller.Center, Quaternion.Euler(0, 0, eulerAngles.z +90));

                    // InstantDeath is not Melee, so the die state plays the plain death clip, not
                    // the cut one.
                    controller.DieState.SetDamageType(DamageType.InstantDeath);
                    controller.StateMachine.ChangeState(controller.DieState);
                    return;
            }
            else if (lerpTime >= 1f)
                controller.Brain.OnMeleeAttackFinished();

            lerpTime += Time.deltaTime / duration;

        }
        public override string ToString()
        {
            return "CentryMeleeAnimationState";
        }

        public void HandleAttack(IDamageTaker damageTaker)
        {
            hitTarget = true;

            // All-around attacks push along the line from the drone's center to the victim;
            // otherwise the push follows the facing, right or left.
            if (controller.NewSettings.IsMeleeAttackDirectionAllAround)
                attackInfo.HitDirection = (Vector2)damageTaker.AttractionTransform.position - controller.Center;
            else
                attackInfo.HitDirection = physics.HorizontalDirection >= 0 ? controller.transform.right : -controller.transform.right;

            var damageResponse = damageTaker.TakeDamage(attackInfo);

            // A parried blow sends the attacker into the stun state.
            if (damageResponse.WasParry)
            {
                ChangeState(controller.StunState);
            }
        }
    }
}
