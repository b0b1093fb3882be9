/*
 * Drives a boss drill projectile through its own state machine. Awake builds the hidden, eject,
 * anticipation and attack states, and Start begins in hidden. Update and FixedUpdate forward to
 * whichever state is current. Eject, Explode, Hide and game-state changes switch states from
 * outside.
 */
using FMODUnity;
using UnityEngine;
using Cinemachine;

namespace Melretec.EKP
{
    public class Boss3Drill : MonoBehaviour
    {
        [SerializeField] private Rigidbody2D rb;
        [SerializeField] private Collider2D physicsCollider;
        [SerializeField] private Animator animator;
        [SerializeField] private SpriteRenderer spriteRenderer;
        [SerializeField] private SpritesTrail spritesTrail;
        [SerializeField] private HitBox hitbox;
        [SerializeField] private CinemachineImpulseSource impulseSource;

        [field: SerializeField]
        public EventReference ExplosionEvent { get; private set; }
        [field: SerializeField]
        public EventReference AnticipationEvent { get; private set; }
        
        public Rigidbody2D Rigidbody => rb;
        public Collider2D PhysicsCollider => physicsCollider;
        public Animator Animator => animator;
        public SpriteRenderer SpriteRenderer => spriteRenderer;
        public SpritesTrail SpritesTrail => spritesTrail;
        public HitBox HitBox => hitbox;
        public CinemachineImpulseSource ImpulseSource => impulseSource;
        public StateMachine StateMachine { get; private set; }

        public Boss3DrillHiddenState HiddenState { get; private set; }
        public Boss3DrillEjectState EjectState { get; private set; }
        public Boss3DrillAnticipationState AnticipationState { get; private set; }
        public Boss3DrillAttackState AttackState { get; private set; }

        public Boss3Controller BossController { get; set; }

        /// <summary>
        /// States are built in Awake so they exist before Start initialises the machine and before
        /// any other script calls Eject.
        /// </summary>
        private void Awake()
        {
            StateMachine = new StateMachine();

            HiddenState = new Boss3DrillHiddenState(this);
            AnticipationState = new Boss3DrillAnticipationState(this);
            AttackState = new Boss3DrillAttackState(this);
            EjectState = new Boss3DrillEjectState(this);
        }

        private void Start()
        {
            StateMachine.Initialize(HiddenState);
            
            GameManager.Instance.OnStateChanged += OnGameStateChanged;
        }

        private void Update()
        {
            StateMachine.CurrentState.Update();
        }

        private void FixedUpdate()
        {
            StateMachine.CurrentState.FixedUpdate();
        }

        private void OnGameStateChanged(GameState state)
        {
            
            // Hides the drill only when play leaves the gameplay state while the player's mecha is
            // dead.
            if (state != GameState.Gameplay && MechaController.Instance.IsDead())
            {
                Hide();
            }
        }

        public void OnBossDie()
        {
            Hide();
        }

        public void Hide()
        {
            StateMachine.ChangeState(HiddenState);
        }

        public void Eject(Vector2 point, bool left)
        {
            // Uses the integer overload of Random.Range, where the upper bound is excluded. Left
            // yields -2 or -1, and right yields 1 or 2. The sign also sets the spin direction in
            // the eject state.
            EjectState.horizontalOffset = left ? Random.Range(-2, 0) : Random.Range(1, 3);
            EjectState.FromPoint = point;
            StateMachine.ChangeState(EjectState);
        }

        /// <summary>
        /// Any physical contact detonates the drill. The collider is enabled only by the attack
        /// state.
        /// </summary>
        private void OnCollisionEnter2D(Collision2D collision)
        {
            Explode();
        }

        /// <summary>
        /// Deactivates the hit box before switching to hidden, so an explosion ends all further
        /// damage from this drill.
        /// </summary>
        public void Explode()
        {
            ObjectPoolerManager.Spawn("CentryExplosion", transform.position, Quaternion.identity);
            HitBox.Deactivate();
            StateMachine.ChangeState(HiddenState);
            
            AudioManager.PlayAudio(ExplosionEvent);
        }
    }
}
