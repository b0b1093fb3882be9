/*
 * Pooled homing projectile. After OnSpawn, it is launched either by Trigger directly or by Drop,
 * which tosses it under gravity while spinning it and calls Trigger 0.5 s later. Once triggered,
 * FixedUpdate moves it at a constant speed and turns it toward an active target, or straight ahead
 * if there is none. Ground contact and each damage report lead to DestroyMe at end of frame, and
 * so does lifeTime running out without that wait. DestroyMe spawns the explosion and plays its
 * sound before hiding the missile.
 */
using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Projectile object that uses homing to find its target.
    /// If it hits the ground, triggers an explosion and destroys itself.
    /// </summary>
    public class Missile : MonoBehaviour, IPooledObject, IAttackHandler
    {
        [field: SerializeField] public FMODUnity.EventReference ExplosionEvent { get; private set; }

        [SerializeField] protected LayerMask groundLayer;
        [SerializeField] protected float speed = 15f;
        [SerializeField] protected float lifeTime = 3f;
        [SerializeField] protected int damageAmount;
        [SerializeField] protected Vector2 explosionOffset;
        protected Vector2 startDirection;
        [SerializeField] protected string explosionPoolTag;
        [SerializeField] protected HitBox hitBox;
        [SerializeField] protected ParticleSystem propulsionParticleSystem;

        private bool destroyEnumeratorExecuted;
        protected Rigidbody2D rb;
        protected float lifeTimer;
        private float lerp;
        protected AttackInfo attackInfo;
        private bool isTriggered;
        private bool isDropping;
        private float dropAngle;
        protected Transform target;
        private float duration;

        private void Awake()
        {
            rb = GetComponent<Rigidbody2D>();

            attackInfo = new AttackInfo
            {
                Attacker = transform,
                DamageType = DamageType.Bullet,
                DamageAmount = damageAmount
            };
        }

        private void Update()
        {
            if (!isTriggered)
                return;

            lifeTimer += Time.deltaTime;

            if (lifeTimer >= lifeTime)
                DestroyMe();
        }

        private void FixedUpdate()
        {
            if (isDropping)
            {
                // Spins at 720 degrees per second during the drop. This runs before the
                // isTriggered check, because a dropping missile is not yet triggered.
                dropAngle += Time.deltaTime * 720f;
                transform.rotation = Quaternion.Euler(0f, 0f, dropAngle);
            }

            if (!isTriggered)
                return;

            if (target != null && target.gameObject.activeSelf)
            {
                // Advances by step time over the random duration set in Trigger. Example: with
                // 0.02 s steps and a duration of 1, lerp reaches 1 after 50 steps.
                lerp += Time.deltaTime / duration;
                lerp = Mathf.Clamp01(lerp);

                Vector3 toTarget = target.position - rb.transform.position;
                toTarget.z = 0;
                Vector3 targetDirection = toTarget.normalized;
                // Using lerp squared as the blend makes the turn gentle at first and sharper
                // later.
                Vector3 resultDirection = Vector3.Slerp(rb.transform.right, targetDirection, lerp * lerp);

                // If the blended direction points more than 90 degrees away from the current
                // heading, the turn is cancelled and lerp starts over. The move below still uses
                // that direction.
                if (Vector3.Dot(resultDirection, rb.transform.right) < 0)
                    lerp = 0;
                else
                    rb.transform.right = resultDirection;

                rb.MovePosition((Vector2)rb.transform.position + (Vector2)resultDirection * speed * Time.deltaTime);
            }
            else
            {
                rb.MovePosition((Vector2)rb.transform.position + (Vector2)transform.right * speed * Time.deltaTime);
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (((1 << other.gameObject.layer) & groundLayer) != 0)
            {
                StartCoroutine(DestroyEnumerator());
            }
        }

        public void OnSpawn()
        {
            isTriggered = false;
            destroyEnumeratorExecuted = false;
            gameObject.SetActive(true);
            hitBox.Deactivate();
            propulsionParticleSystem.Clear();
            propulsionParticleSystem.Stop();
        }

        public void Drop(Vector3 force, Transform target)
        {
            rb.AddForce(force, ForceMode2D.Impulse);
            // Gravity acts only during the drop; the delayed trigger turns it off and stops the
            // fall.
            rb.gravityScale = 3f;
            dropAngle = transform.eulerAngles.z;
            this.target = target;
            isTriggered = false;
            isDropping = true;
            // Cancels any pending delay or destruction from earlier, so only this drop's trigger
            // runs.
            StopAllCoroutines();
            StartCoroutine(TriggerDelayEnumerator());
        }

        private System.Collections.IEnumerator TriggerDelayEnumerator()
        {
            yield return new WaitForSeconds(.5f);
            rb.velocity = Vector2.zero;
            rb.gravityScale = 0f;
            Trigger(target);
        }

        public void Trigger(Transform target)
        {
            isDropping = false;
            propulsionParticleSystem.Play();
            lerp = 0f;
            this.target = target;
            startDirection = transform.right;
            isTriggered = true;
            lifeTimer = 0f;
            gameObject.SetActive(true);            
            rb.WakeUp();
            hitBox.SetHandlerAndActivate(this);
            StopAllCoroutines();
            rb.velocity = Vector2.zero;
            // Randomizes how long the missile takes to lock on, from 0.05 to 2 seconds, so
            // missiles fired together curve differently.
            duration = Random.Range(0.05f, 2f);
        }

        public void DestroyMe()
        {
            isTriggered = false;
            rb.Sleep();
            rb.velocity = Vector2.zero;
            hitBox.Deactivate();
            Vector3 angle = transform.rotation.eulerAngles;
            Vector3 explosionPos = transform.TransformPoint(explosionOffset);
            // The explosion spawns at the offset point, turned 90 degrees from the heading,
            // whether the missile hit something or timed out.
            ObjectPoolerManager.Spawn(explosionPoolTag, explosionPos, Quaternion.Euler(0, 0, angle.z + 90));

            AudioManager.PlayAudio(ExplosionEvent, default);
            gameObject.SetActive(false);
            target = null;
        }

        private System.Collections.IEnumerator DestroyEnumerator()
        {
            // The flag lets only the first ground contact or hit schedule DestroyMe, even when
            // several arrive before the frame ends. OnSpawn clears the flag.
            if (!destroyEnumeratorExecuted)
            {
                destroyEnumeratorExecuted = true;
                yield return new WaitForEndOfFrame();
                DestroyMe();
            }
            else            
                yield return null;
        }

        public void HandleAttack(IDamageTaker damageTaker)
        {
            attackInfo.HitDirection = rb.velocity.normalized;
            damageTaker.TakeDamage(attackInfo);
            StartCoroutine(DestroyEnumerator());
        }
    }
}
