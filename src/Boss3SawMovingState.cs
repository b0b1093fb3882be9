/*
 * Active flight of a thrown saw. Start makes it a visible, hittable physics body at StartPosition
 * and launches it at 30 units/s toward the mecha, on the side given by HorizontalDirection. Until
 * the first player hit or ground contact the body flies freely. After that, FixedUpdate steers it
 * horizontally toward HorizontalDirection, which Boss3Saw re-aims at the mecha on each collision.
 */
using FMODUnity;
using Melretec;
using UnityEngine;

namespace Melretec.EKP
{
    public class Boss3SawMovingState : Boss3SawState, IAttackHandler
    {
        private float speed;
        private float deltaMaxSpeed;
        private bool hitOnce;
        private AttackInfo attackInfo;
        private Vector3 initialVelocity;

        public Boss3SawMovingState(Boss3Saw controller) : base(controller)
        {
            // One AttackInfo is built once and reused for every hit: melee, one damage, with the
            // saw's transform as attacker.
            attackInfo = new AttackInfo()
            {
                Attacker = controller.transform,
                DamageType = DamageType.Melee,
                DamageAmount = 1
            };
        }

        public override void Start()
        {
            hitOnce = false;
            controller.SpriteRenderer.gameObject.SetActive(true);
            controller.HitBox.SetHandlerAndActivate(this);
            controller.Rigidbody.isKinematic = false;
            controller.PhysicsCollider.enabled = true;
            controller.Hurtbox.gameObject.SetActive(true);
            controller.transform.localScale = Vector3.one;
            controller.transform.position = controller.StartPosition;
            // The speed cap starts at 2.5 times MaxSpeed, which is 18.75 with the default 7.5, and
            // eases down to MaxSpeed once the chase begins.
            deltaMaxSpeed = controller.MaxSpeed * 2.5f;
            speed = deltaMaxSpeed;

            Vector3 direction = (MechaController.Instance.Center - controller.StartPosition).normalized;

            // If the aim points away from the facing side, the x component is mirrored so the
            // throw leaves in the boss's facing direction.
            if(Mathf.Sign(direction.x) != controller.HorizontalDirection)
            {
                direction.x *= -1;
            }

            controller.Rigidbody.velocity = direction * 30;
        }

        public override void End()
        {
            base.End();
            controller.HitBox.Deactivate();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Vector3 velocity = controller.Rigidbody.velocity;

            Vector3 sawPosition = controller.Rigidbody.transform.position;
            Vector3 mechaPosition = MechaController.Instance.transform.position;

            controller.Angle += 400 * Time.deltaTime * -controller.HorizontalDirection;
            controller.transform.rotation = Quaternion.Euler(0, 0, controller.Angle);

            float distance = Mathf.Abs(sawPosition.x - mechaPosition.x);

            if (hitOnce)
            {
                // Within 2 units horizontally of the mecha, speed drops by 2 per second; elsewhere
                // it rises by 2 per second, staying between 0 and the current cap.
                if (distance < 2f)
                {
                    speed -= Time.deltaTime / 0.5f;
                }
                else
                {
                    speed += Time.deltaTime / 0.5f;
                }

                speed = Mathf.Clamp(speed, 0, deltaMaxSpeed);

                deltaMaxSpeed = Mathf.Lerp(deltaMaxSpeed, controller.MaxSpeed, Time.deltaTime / 0.25f);


                // Horizontal velocity gains 2 × speed per second in HorizontalDirection and is
                // clamped to ±speed; vertical velocity is left to gravity and bounces.
                velocity.x = velocity.x + Time.deltaTime * speed * 2 * controller.HorizontalDirection;
                velocity.x = Mathf.Clamp(velocity.x, -speed, speed);
            }
            controller.Rigidbody.velocity = velocity;
        }

        public void HandleAttack(IDamageTaker damageTaker)
        {
            controller.PlayFMODImpactEvent();
            damageTaker.TakeDamage(attackInfo);
            hitOnce = true;
        }

        public void HitGround()
        {
            hitOnce = true;
        }
    }

}
