/*
 * Builds the Centry's states and routes incoming damage into them. Awake creates one instance of
 * every state, all sharing the same state machine, settings, physics and stats. States reach each
 * other through this controller's properties. Start puts the machine into stand-by and points
 * pathfinding at the Mecha. HandleDamage lowers health, then chooses death, stun, hit stop or
 * knockback from the current state and the attack.
 */
using UnityEngine;

namespace Melretec.EKP
{
    [RequireComponent(typeof(CentryPhysics))]
    public class CentryController : EnemyController
    {
        [SerializeField]
        protected Collider2D bodyCollider;
        [SerializeField]
        private Weapon weapon;
        [SerializeField]
        private CentrySettings newSettings;
        [SerializeField]
        private CentryVisual newVisual;

        public Collider2D BodyCollider => bodyCollider;
        public Weapon Weapon => weapon;
        /// <summary>
        /// Settings, Physics and Stats cast the inherited fields with as, so each gives null if an
        /// object of another type was assigned.
        /// </summary>
        public CentrySettingsScriptableObject Settings => settings as CentrySettingsScriptableObject;
        public CentrySettings NewSettings => newSettings;
        public CentryVisual NewVisual => newVisual;
        public CentryPhysics Physics => physics as CentryPhysics;
        public CentryStats Stats => stats as CentryStats;

        public CentryStandByState StandByState { get; private set; }
        public CentryIdleState IdleState { get; private set; }
        public CentryAwareState AwareState { get; private set; }
        public CentryChaseState ChaseState { get; private set; }
        public CentryMeleeAnticipationState MeleeAnticipationState { get; private set; }
        public CentryMeleeState MeleeState { get; private set; }
        public CentryMeleeAnimationState MeleeAnimationState { get; private set; }
        public CentryRangeAttackAnticipationState RangeAttackAnticipationState { get; set; }
        public CentryRangeAttackState RangeAttackState { get; set; }
        public CentryCooldownState CooldownState { get; private set; }
        public CentryHitStopState HitStopState { get; private set; }
        public CentryKnockbackState KnockbackState { get; private set; }
        public CentryStunState StunState { get; private set; }
        public CentryDieState DieState { get; private set; }
        public CentryBounceState BounceState { get; private set; }

        /// <summary>
        /// Set only through SetBrain. States call it to choose behaviour, so it must be assigned
        /// before any such state runs.
        /// </summary>
        public EnemyBrain Brain { get; private set; }

        public void SetBrain(EnemyBrain brain)
        {
            Brain = brain;
        }

        public override HitInfo HandleDamage(AttackInfo info)
        {
            // if already on melee state and incoming damage is not coming from an ultimate attack, exit before doing anything
            if (StateMachine.CurrentState == MeleeState && info.DamageType != DamageType.Ultimate)
                return default;

            // deal damage on the actual entity
            int finalDamage = info.DamageAmount;
            // Stunned Centries take four times the damage. For example, a hit of 3 removes 12
            // health.
            if (StateMachine.CurrentState == StunState)
                finalDamage *= 4;
            // Health drops before the later state checks, so a hit that arrives while already
            // dying still lowers it before the early return.
            stats.CurrentHealth -= finalDamage;

            // handle death
            if (stats.CurrentHealth <= 0)
            {
                // if already on dying state, exit before doing anything
                if (StateMachine.CurrentState == DieState)
                    return default;
                // The damage type is stored on the die state before the machine switches to it.
                DieState.SetDamageType(info.DamageType);
                StateMachine.ChangeState(DieState);
                return default;
            }

            bool isAnticipating = StateMachine.CurrentState == MeleeAnticipationState || StateMachine.CurrentState == RangeAttackAnticipationState;
            // if already on antecipation (melee or range attack) and incoming damage is melee, enter the stun state
            if (info.DamageType == DamageType.Melee && isAnticipating)
            {
                StateMachine.ChangeState(StunState);
                return default;
            }
            // if incoming damage is 1, enter the hit stop state
            else if (info.DamageAmount == 1)
            {
                // This checks the raw amount, not the multiplied one. So a hit of exactly 1 still
                // leads to hit stop even when the stun multiplier took 4 health.
                StateMachine.ChangeState(HitStopState);
                return default;
            }
            // for every other case, knockback state is entered
            else
            {
                // The hit direction is stored on the knockback state before it is entered.
                KnockbackState.SetKnockback(info.HitDirection);
                StateMachine.ChangeState(KnockbackState);
                return default;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // States are built after base.Awake, so the machine, settings, physics and stats
            // already exist. Each state is created once and reused on every entry, which is why
            // states reset their own fields in Start.
            StandByState = new CentryStandByState(StateMachine, this, Settings, Physics, Stats);
            IdleState = new CentryIdleState(StateMachine, this, Settings, Physics, Stats);
            AwareState = new CentryAwareState(StateMachine, this, Settings, Physics, Stats);
            ChaseState = new CentryChaseState(StateMachine, this, Settings, Physics, Stats);
            MeleeAnticipationState = new CentryMeleeAnticipationState(StateMachine, this, Settings, Physics, Stats);
            MeleeState = new CentryMeleeState(StateMachine, this, Settings, Physics, Stats);
            MeleeAnimationState = new CentryMeleeAnimationState(StateMachine, this, Settings, Physics, Stats);
            RangeAttackAnticipationState = new CentryRangeAttackAnticipationState(StateMachine, this, Settings, Physics, Stats);
            RangeAttackState = new CentryRangeAttackState(StateMachine, this, Settings, Physics, Stats);
            CooldownState = new CentryCooldownState(StateMachine, this, Settings, Physics, Stats);
            HitStopState = new CentryHitStopState(StateMachine, this, Settings, Physics, Stats);
            KnockbackState = new CentryKnockbackState(StateMachine, this, Settings, Physics, Stats);
            StunState = new CentryStunState(StateMachine, this, Settings, Physics, Stats);
            BounceState = new CentryBounceState(StateMachine, this, Settings, Physics, Stats);
            DieState = new CentryDieState(StateMachine, this, Settings, Physics, Stats);

            transform.position += Vector3.forward * Random.Range(0f, 10f); // randomizes sorting order for each enemy
        }

        protected override void Start()
        {
            base.Start();
            // The machine starts in stand-by only here, after Awake has built every state.
            StateMachine.Initialize(StandByState);
            // Pathfinding follows the Mecha's transform but stays off until a state such as chase
            // enables it.
            Physics.SetAITarget(MechaController.Instance.transform);
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();
        }
    }
}
