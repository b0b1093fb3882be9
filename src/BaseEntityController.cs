/*
 * Abstract hub for an entity: it holds references to its settings, stats, audio, hit and hurt
 * boxes, damage handler, visual and physics, and leaves damage handling to subclasses through
 * HandleDamage. Awake resolves missing references and then builds a StateMachine. Update,
 * FixedUpdate and LateUpdate forward to whichever state is current, so per-state behaviour lives
 * in State objects. OnDestroy kills the machine and drops the state-change handler.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Melretec.EKP
{
    
    
    public abstract class BaseEntityController : MonoBehaviour, IDamageHandler
    {
        [SerializeField] private Transform center;

        [SerializeField] protected BaseEntitySettings settings;
        [SerializeField] protected BaseEntityStats stats;
        [SerializeField] protected BaseEntityAudioHandler audioHandler;

        [SerializeField] protected HitBox hitBox;
        
        [SerializeField] private HurtBox hurtBox;

        [SerializeField] protected EntityDamageHandler damageHandler;

        [SerializeField] protected BaseEntityVisual visual;

        [SerializeField] protected UnityEvent onHit;
        [SerializeField] protected UnityEvent onHealthDepleted;

        /// <summary>
        /// Not serialized; OnValidate fills it from this GameObject only, not from children.
        /// </summary>
        protected BaseEntityPhysics physics;
        /// <summary>
        /// Holds the ToString of the last state reported by OnStateChanged.
        /// </summary>
        private string _currentState;

        public StateMachine StateMachine { get; protected set; }
        
        public abstract HitInfo HandleDamage(AttackInfo info);

        /// <summary>
        /// Center, Origin and CenterTransform all resolve to the same serialized center transform.
        /// </summary>
        public Vector2 Center => center.position;
        public Transform Origin => center;
        public Transform CenterTransform => center;

        public BaseEntitySettings Settings => settings;
        public BaseEntityPhysics Physics => physics;
        public BaseEntityStats Stats => stats;
        public BaseEntityAudioHandler AudioHandler => audioHandler;
        public HitBox HitBox => hitBox;
        public HurtBox HurtBox => hurtBox;
        public EntityDamageHandler DamageHandler => damageHandler;
        public BaseEntityVisual Visual => visual;

        private void OnStateChanged(State state)
        {
            _currentState = state.ToString();
        }

        protected virtual void Awake()
        {
            // Running OnValidate here means references left empty in the editor are still resolved
            // at runtime, before the first state update.
            OnValidate();
            StateMachine = new StateMachine();
            StateMachine.OnStateChanged += OnStateChanged;
        }

        protected virtual void Start()
        {

        }
        
        protected virtual void Update()
        {
            // The null-conditionals cover frames before the machine exists or before any state has
            // been set.
            StateMachine?.CurrentState?.Update();
        }


        protected virtual void FixedUpdate()
        {
            StateMachine?.CurrentState?.FixedUpdate();
        }

        /// <summary>
        /// Unlike the other callbacks this one is not virtual, so subclasses cannot override it.
        /// </summary>
        protected void LateUpdate()
        {
            StateMachine?.CurrentState?.LateUpdate();
        }

        protected virtual void OnDestroy()
        {
            // StateMachine is null if Awake never ran, and then there is nothing to kill or
            // unsubscribe.
            if (StateMachine == null)
            {
                return;
            }

            StateMachine.Kill();
            StateMachine.OnStateChanged -= OnStateChanged;
        }



        protected virtual void OnEnable()
        {
        
        }
        
        protected virtual void OnDisable()
        {
            
        }

        protected virtual void OnDrawGizmos()
        {
            
        }

        protected virtual void OnValidate()
        {
            // physics uses ??=, which tests plain C# null, while the fields below use Unity's bool
            // test. Each empty reference is looked for in children first, then on this GameObject.
            physics ??= GetComponent<BaseEntityPhysics>();
            if (!stats) stats = GetComponentInChildren<BaseEntityStats>() ?? GetComponent<BaseEntityStats>();
            if (!hitBox) hitBox = GetComponentInChildren<HitBox>() ?? GetComponent<HitBox>();
            if (!hurtBox) hurtBox = GetComponentInChildren<HurtBox>() ?? GetComponent<HurtBox>();
            if (!damageHandler) damageHandler = GetComponentInChildren<EntityDamageHandler>() ?? GetComponent<EntityDamageHandler>(); 
            if (!visual) visual = GetComponentInChildren<BaseEntityVisual>() ?? GetComponent<BaseEntityVisual>();
        }
    }
}
