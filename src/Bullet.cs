/*
 * Pooled projectile that OnSpawn resets to a still, unarmed state, with its hit box off and its
 * lifetime not counting. Trigger then gives it a velocity and arms the hit box, which reports each
 * IDamageTaker it touches to HandleAttack. The bullet deactivates on ground contact, after its
 * first hit, or once lifeTime has passed since Trigger. In the first two cases it also spawns an
 * explosion from the pool under explosionPoolTag.
 */
using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Projectile object. Collide with the ground, making an explosion particle and then destroys itself.
    /// </summary>
    public class Bullet : MonoBehaviour, IPooledObject, IAttackHandler
    {
        [SerializeField] protected float lifeTime = 3f;
        [SerializeField] protected LayerMask groundLayer;
        [SerializeField] protected int damageAmount;
        [SerializeField] protected Vector2 explosionOffset;
        [SerializeField] protected string explosionPoolTag;
        [SerializeField] protected HitBox hitBox;

        protected Rigidbody2D rb;
        protected float lifeTimer;
        protected bool hitSomething;
        protected AttackInfo attackInfo;
        private bool isTriggered;

        private void Awake()
        {
            rb = GetComponent<Rigidbody2D>();

            // Built once, so damageAmount is read here at Awake; later edits to the field do not
            // reach attackInfo.
            attackInfo = new AttackInfo
            {
                Attacker = transform,
                DamageType = DamageType.Bullet,
                DamageAmount = damageAmount
            };
        }

        void Start()
        {
        }

        void Update()
        {
            if (!isTriggered)
                return;

            lifeTimer += Time.deltaTime;

            if (lifeTimer >= lifeTime)
                DestroyMe();
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            // Turns the layer index into its bit, for example layer 8 gives 256, and tests that
            // bit against the mask.
            if (((1 << other.gameObject.layer) & groundLayer) != 0)
            {
                hitSomething = true;
                Vector3 angle = transform.rotation.eulerAngles;
                Vector3 explosionPos = transform.TransformPoint(explosionOffset);
                // Looks up to 2 units ahead along the flight path for the ground surface, so the
                // explosion sits on the hit point and faces its normal. If the ray misses, the
                // effect goes to the offset point instead, turned 90 degrees from the bullet's
                // heading.
                RaycastHit2D hit = Physics2D.Raycast(rb.transform.position, rb.velocity.normalized, 2, groundLayer);
                if (hit.collider != null)
                {
                    GameObject g = ObjectPoolerManager.Spawn(explosionPoolTag, hit.point, Quaternion.identity);
                    g.transform.up = hit.normal;
                }
                else
                {
                    ObjectPoolerManager.Spawn(explosionPoolTag, explosionPos, Quaternion.Euler(0, 0, angle.z + 90));
                }
                DestroyMe();
            }
        }

        public void OnSpawn()
        {
            isTriggered = false;
            gameObject.SetActive(true);
            rb.velocity = Vector2.zero;
            hitBox.Deactivate();
        }

        public void Trigger(Vector2 force)
        {
            isTriggered = true;
            lifeTimer = 0f;
            gameObject.SetActive(true);
            hitSomething = false;
            // Points the bullet's right axis along its flight so its heading matches the velocity
            // set below.
            rb.transform.right = force.normalized;
            rb.WakeUp();
            rb.velocity = force;
            hitBox.SetHandlerAndActivate(this);
            // Cancels a HitEnumerator left from an earlier flight, so it can't deactivate this new
            // shot.
            StopAllCoroutines();
        }

        public void DestroyMe()
        {
            rb.Sleep();
            rb.velocity = Vector2.zero;
            hitBox.Deactivate();
            gameObject.SetActive(false);
        }

        private System.Collections.IEnumerator HitEnumerator()
        {
            yield return new WaitForEndOfFrame();
            DestroyMe();
        }

        public void HandleAttack(IDamageTaker damageTaker)
        {
            attackInfo.HitDirection = rb.velocity.normalized;
            damageTaker.TakeDamage(attackInfo);

            // Damage is dealt on every report, but only the first report spawns an explosion and
            // schedules deactivation for the end of the frame. Trigger clears hitSomething for the
            // next flight.
            if (!hitSomething)
            {
                hitSomething = true;
                Vector3 angle = transform.rotation.eulerAngles;
                Vector3 explosionPos = transform.TransformPoint(explosionOffset);
                ObjectPoolerManager.Spawn(explosionPoolTag, explosionPos, Quaternion.Euler(0, 0, angle.z + 90));
                StartCoroutine(HitEnumerator());
            }
        }
    }
}
