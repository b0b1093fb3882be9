/*
 * Boss state for the battle cry: it clears the pending phase change, plays the animation, a camera
 * impulse and a sound, doubles the dash hitbox, and runs progress from 0 to 1 over
 * BattleCryDuration. While progress is between 0.35 and 0.6 the hitbox is active with this state
 * as its handler, landing at most one 2-point melee hit per entry. At 1 the boss returns to
 * waiting. On each physics step the boss turns to face the mecha.
 */
using FMODUnity;
using UnityEngine;

namespace Melretec.EKP
{
    public class Boss3BattleCryState : Boss3State, IAttackHandler
    {
        private float lerp;

        private bool hitboxActivated;
        private bool hitboxStopped;

        private bool hit;

        private AttackInfo attackInfo;
        
        public Boss3BattleCryState(Boss3Controller controller) : base(controller)
        {
            // Built once and reused for every hit this state deals.
            attackInfo = new AttackInfo
            {
                Attacker = controller.transform,
                DamageType = DamageType.Melee,
                DamageAmount = 2
            };
        }

        public override void Start()
        {
            controller.ShouldChangePhase = false;
            controller.Animator.CrossFade(Animator.StringToHash("Boss3@BattleCry"), 0);
            controller.ImpulseSource.GenerateImpulse();
            lerp = 0f;
            hitboxActivated = false;
            hitboxStopped = false;

            hit = false;

            // End restores this scale and deactivates the hitbox, so leaving early does not keep
            // an enlarged hitbox active.
            controller.DashHitBox.transform.localScale = Vector3.one * 2f;
            
            RuntimeManager.PlayOneShot(controller.battleCryFmodEvent);
        }

        public override void End()
        {
            base.End();
            controller.DashHitBox.transform.localScale = Vector3.one;
            controller.DashHitBox.Deactivate();
        }

        public override void Update()
        {
            base.Update();

            if (lerp >= 0.35f && !hitboxActivated)
            {
                hitboxActivated = true;
                controller.DashHitBox.SetHandlerAndActivate(this);
                
                RuntimeManager.PlayOneShot(controller.forceShieldFmodEvent);
            }

            if (lerp >= 0.6f && !hitboxStopped)
            {
                hitboxStopped = true;
                controller.DashHitBox.Deactivate();
                Debug.Log("deactivated");
            }

            if (lerp >= 1)
            {
                ChangeState(controller.WaitingState);
            }
            

            lerp += Time.deltaTime / controller.BattleCryDuration;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            controller.KeepInScreen(0.15f);
            
            // When the x positions are equal, the boss faces right.
            if (MechaController.Instance.transform.position.x < controller.transform.position.x)
            {
                controller.SetHorizontalDirection(-1);
            }
            else
            {
                controller.SetHorizontalDirection(1);
            }
        }

        public override void LateUpdate()
        {
            base.LateUpdate();
            controller.KeepInScreen(0.15f);
        }

        public bool IsVulnerable()
        {
            // Vulnerable only after 0.6, once the hitbox has been switched off.
            return lerp > 0.6f;
        }

        public void HandleAttack(IDamageTaker damageTaker)
        {
            // The hit flag, reset in Start, limits damage to one target hit per battle cry even
            // while the hitbox stays active.
            if (hit)
            {
                return;
            }
            
            damageTaker.TakeDamage(attackInfo);
            hit = true;
        }
    }
}
