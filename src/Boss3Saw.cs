/*
 * Thrown saw for the third boss: a physics body that bounces around the arena, hurts the player
 * through its hitbox and can be shot down. Awake builds its own state machine with hidden,
 * anticipation, moving and coming-back states, and the Unity update callbacks forward to the
 * current state. The boss drives it through Attract, StartAnticipation, StartMoving and Hide.
 * Collisions and damage are handled here and feed back into MovingState and the boss controller.
 */
using Cinemachine;
using FMODUnity;
using Melretec;
using UnityEngine;
using UnityEngine.Events;

namespace Melretec.EKP
{
    public class Boss3Saw : MonoBehaviour, IDamageHandler
    {
        [SerializeField] private string dustGroundPoolTag;
        [SerializeField] private string playerHitPoolTag;
        [SerializeField] private string enemyHitPoolTag;

        /// <summary>
        /// Hit points copied into deltaHealth each time StartMoving launches the saw; deltaHealth
        /// is the running value that damage reduces.
        /// </summary>
        [SerializeField] int health = 20;
        private int deltaHealth;

        [SerializeField] private Rigidbody2D rb;
        [SerializeField] private Collider2D physicsCollider;
        [SerializeField] private SpriteRenderer spriteRenderer;
        [SerializeField] private SpriteRenderer spriteDamage;

        [field: SerializeField] public EventReference fmodEvent { get; private set; }
        [field: SerializeField] public EventReference destroyedEvent { get; private set; }
        [field: SerializeField] public EventReference damageFmodEvent { get; private set; }

        [SerializeField] private LayerMask groundLayer;
        [SerializeField] private float raycastRadius;
        [SerializeField] private float jumpHeight;

        [SerializeField] private float maxSpeed = 7.5f;

        public Rigidbody2D Rigidbody => rb;
        public Collider2D PhysicsCollider => physicsCollider;
        public SpriteRenderer SpriteRenderer => spriteRenderer;
        public HitBox HitBox => hitbox;
        public HurtBox Hurtbox => hurtBox;

        [SerializeField] private HitBox hitbox;
        [SerializeField] private HurtBox hurtBox;

        public float Angle { get; set; }
        public float HorizontalDirection { get; set; }
        public Vector2 StartPosition { get; set; }
        public float MaxSpeed => maxSpeed;
        public bool Destroyed { get; set; }


        public StateMachine StateMachine { get; private set; }
        public Boss3SawHiddenState HiddenState { get; private set; }
        public Boss3SawAnticipationState AnticipationState { get; private set; }
        public Boss3SawMovingState MovingState { get; private set; }
        public Boss3SawComingBackState ComingBackState { get; private set; }
        public Boss3Controller BossController { get; set; }

        [SerializeField] private CinemachineImpulseSource impulseSource;
        private RaycastHit2D[] groundHitResults = new RaycastHit2D[16];

        /// <summary>
        /// Strength of the white hit flash, set to 1 on a hit and faded to 0 over 0.5 s in
        /// LateUpdate.
        /// </summary>
        private float damageLerp;

        #region MonobehaviourMethods
        private void Awake()
        {
            StateMachine = new StateMachine();

            HiddenState = new Boss3SawHiddenState(this);
            AnticipationState = new Boss3SawAnticipationState(this);
            MovingState = new Boss3SawMovingState(this);
            ComingBackState = new Boss3SawComingBackState(this);
        }

        private void Start()
        {
            // Start runs after Awake, so the states already exist when the machine is initialized
            // to HiddenState.
            StateMachine.Initialize(HiddenState);

            HorizontalDirection = -1;

            // Paired with the removal in OnDestroy, so the GameManager event stops holding this
            // handler once the saw is gone.
            GameManager.Instance.OnStateChanged += OnGameStateChanged;
        }

        private void LateUpdate()
        {
            StateMachine.CurrentState.LateUpdate();

            if (damageLerp > 0)
            {
                damageLerp -= Time.deltaTime / 0.5f;
                damageLerp = Mathf.Clamp01(damageLerp);
                // The overlay copies the current sprite each frame so the flash follows the
                // animation, fading from white to clear; at damageLerp 0.5 it is half-transparent
                // white.
                spriteDamage.sprite = SpriteRenderer.sprite;
                spriteDamage.color = Color.Lerp(Color.clear, Color.white, damageLerp);
            }
        }

        private void OnDestroy()
        {
            GameManager.Instance.OnStateChanged -= OnGameStateChanged;
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            ContactPoint2D contactPoint = collision.GetContact(0);
            Vector3 velocity = rb.velocity;
            var position = rb.transform.position;
            var mechaPosition = MechaController.Instance.transform.position;
            impulseSource.GenerateImpulse();
            // A contact below the saw's center plus 0.1 counts as landing: vertical speed is
            // zeroed and an upward impulse is added.
            if (contactPoint.point.y < position.y + 0.1f)
            {
                // sqrt(-2 * gravityScale * g * jumpHeight) is the launch speed that reaches
                // jumpHeight, and multiplying by mass turns it into an impulse. With g -9.81,
                // scale 1 and height 2 the speed is about 6.26 units/s.
                Vector2 jump = Vector2.up * Mathf.Sqrt(-2f * rb.gravityScale * Physics2D.gravity.y * jumpHeight) * rb.mass;

                velocity.y = 0;
                rb.velocity = velocity;

                rb.AddForce(jump, ForceMode2D.Impulse);
            }
            else
            {
                // Any other contact, side or ceiling, cancels vertical speed and pushes down with
                // an impulse of 4.
                velocity.y = 0;
                rb.velocity = velocity;

                rb.AddForce(Vector2.down * 4f, ForceMode2D.Impulse);
            }

            // Each bounce re-aims the saw at the mecha; MovingState reads HorizontalDirection to
            // steer.
            if (position.x > mechaPosition.x)
            {
                HorizontalDirection = -1;
            }
            else
            {
                HorizontalDirection = 1;
            }

            // A 2-unit ray toward the contact point tells ground apart from other colliders. Only
            // ground hits switch MovingState into pursuit through HitGround and leave dust aligned
            // with the surface normal.
            var hit = Physics2D.Raycast(rb.transform.position, (contactPoint.point - (Vector2)position).normalized, 2f, groundLayer);
            if(hit.collider)
            {
                if (StateMachine.CurrentState == MovingState)
                {
                    MovingState.HitGround();
                }

                ObjectPoolerManager.Spawn(dustGroundPoolTag, contactPoint.point, Quaternion.identity).transform.up = hit.normal;
            }
            // Sound, camera shake and the hit effect happen on every collision, ground or not.
            PlayFMODImpactEvent();
            ObjectPoolerManager.Spawn(playerHitPoolTag, contactPoint.point, Quaternion.identity);
        }

        public void PlayFMODImpactEvent() => RuntimeManager.PlayOneShot(fmodEvent);

        private void Update()
        {
            StateMachine.CurrentState.Update();
        }

        private void FixedUpdate()
        {
            StateMachine.CurrentState.FixedUpdate();
        }

        #endregion

        #region UnityActions

        private void OnGameStateChanged(GameState state)
        {
            // The saw is hidden when gameplay ends only if the mecha is dead.
            if (state != GameState.Gameplay && MechaController.Instance.IsDead())
            {
                Hide();
            }
        }

        #endregion

        #region PublicMethods
        public void Attract()
        {
            StateMachine.ChangeState(ComingBackState);
        }

        public void OnBossDie()
        {
            Hide();
        }

        public void Hide()
        {
            StateMachine.ChangeState(HiddenState);
        }

        public void StartAnticipation()
        {
            StateMachine.ChangeState(AnticipationState);
        }

        public bool IsMoving()
        {
            return StateMachine.CurrentState == MovingState && !Destroyed;
        }

        public void StartMoving(Vector2 startPosition)
        {
            // Health and Destroyed are reset and StartPosition stored before the state change,
            // because MovingState.Start places the saw at StartPosition.
            Destroyed = false;
            deltaHealth = health;
            StartPosition = startPosition;
            StateMachine.ChangeState(MovingState);
        }
        #endregion

        public HitInfo HandleDamage(AttackInfo info)
        {
            // With the default health of 20 and one-point hits, the twentieth hit destroys the
            // saw.
            deltaHealth -= info.DamageAmount;

            if (deltaHealth <= 0)
            {
                Destroyed = true;
                // Integer Random.Range excludes the upper bound, so results 1 and 2 out of 0..2
                // drop a power-up, a two-in-three chance. Each of the four power-ups is equally
                // likely.
                if(Random.Range(0, 3) != 0)
                {
                    var powerupIndex = Random.Range(0, 4);
                    string powerup = ""; 
                    switch (powerupIndex)
                    {
                        case 0: powerup = "HeavyMachineGun"; break;
                        case 1: powerup = "Laser"; break;
                        case 2: powerup = "Missiles"; break;
                        case 3: powerup = "Shield"; break;
                    }
                    ObjectPoolerManager.Spawn(powerup, transform.position, Quaternion.identity);
                }
                ObjectPoolerManager.Spawn("CentryExplosion", transform.position, Quaternion.identity);
                // Hide puts the saw into HiddenState before OnSawDestroyed is called.
                Hide();
                BossController.OnSawDestroyed();
                RuntimeManager.PlayOneShot(destroyedEvent);
                return new HitInfo();
            }

            RuntimeManager.PlayOneShot(damageFmodEvent);
            ObjectPoolerManager.Spawn(enemyHitPoolTag, transform.position, Quaternion.identity);
            damageLerp = 1;

            // Knockback scales with current speed. It is zero when the hit pushes along the saw's
            // motion (positive dot product), and at least 5 otherwise.
            float force = Rigidbody.velocity.magnitude;

            if(Vector2.Dot(info.HitDirection, Rigidbody.velocity.normalized) > 0)
            {
                force = 0;
            }
            else if(force < 5)
            {
                force = 5;
            }

            // Type multipliers are laser 0.25, bullet 2 and anything else 0.5. A slow saw struck
            // by a bullet against its motion gets an impulse of 5 × 2 = 10 along HitDirection.
            if(info.DamageType == DamageType.Laser)
            {
                Rigidbody.AddForce(info.HitDirection * force * 0.25f, ForceMode2D.Impulse);
            }
            else if (info.DamageType == DamageType.Bullet) { 
            
                Rigidbody.AddForce(info.HitDirection * force * 2, ForceMode2D.Impulse);
            }
            else
            {
                Rigidbody.AddForce(info.HitDirection * force * 0.5f, ForceMode2D.Impulse);
            }


            return new HitInfo();
        }
    }
}
