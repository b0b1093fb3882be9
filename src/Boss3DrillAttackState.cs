/*
 * Fires the drill straight along its facing under physics until it hits something or damages a
 * target.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public class Boss3DrillAttackState : Boss3DrillState, IAttackHandler
    {
        private AttackInfo attackInfo;

        public Boss3DrillAttackState(Boss3Drill controller) : base(controller)
        {
            attackInfo = new AttackInfo()
            {
                Attacker = controller.transform,
                DamageType = DamageType.Melee,
                DamageAmount = 1
            };
        }

        public override void Start()
        {
            // Enables a dynamic body with no gravity and turns on the collider, so
            // OnCollisionEnter2D on the drill can trigger Explode.
            controller.HitBox.SetHandlerAndActivate(this);
            controller.Rigidbody.isKinematic = false;
            controller.Rigidbody.gravityScale = 0f;
            controller.PhysicsCollider.enabled = true;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Moves 50 units per second along the facing direction.
            controller.Rigidbody.MovePosition(controller.transform.position + controller.transform.right * 50f * Time.deltaTime);
        }

        public void HandleAttack(IDamageTaker damageTaker)
        {
            attackInfo.HitDirection = controller.transform.right;
            // Explodes only when the target reports the damage as successful. Otherwise the drill
            // keeps flying.
            if (damageTaker.TakeDamage(attackInfo).Success)
            {
                controller.Explode();
            }
        }
    }
}
