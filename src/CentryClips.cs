/*
 * Holds the Centry's animation clips and keeps an Animator state hash for each one, made from its
 * clip name, so states can cross-fade by int. The hashes are recomputed in OnValidate and
 * serialized but hidden. At runtime they hold whatever was saved with the asset. Three length
 * getters fall back to one second when their clip is unassigned.
 */
using UnityEngine;

namespace Melretec.EKP
{
    [CreateAssetMenu(fileName = "CentryClips", menuName = "Entities/Centry/Clips")]
    public sealed class CentryClips : ScriptableObject
    {
        [SerializeField] private AnimationClip standBy;
        [SerializeField] private AnimationClip idle;
        [SerializeField] private AnimationClip turningAround;
        [SerializeField] private AnimationClip aware;
        [SerializeField] private AnimationClip chase;
        [SerializeField] private AnimationClip chaseTurningAround;
        [SerializeField] private AnimationClip meleeAnticipation;
        [SerializeField] private AnimationClip melee;
        [SerializeField] private AnimationClip cooldown;
        [SerializeField] private AnimationClip hitStop;
        [SerializeField] private AnimationClip stun;
        [SerializeField] private AnimationClip knockback;
        [SerializeField] private AnimationClip fireOneShot;
        [SerializeField] private AnimationClip deathByCut;
        [SerializeField] private AnimationClip death;

        /// <summary>
        /// Each hash is Animator.StringToHash of the clip's name. The Animator state being played
        /// must carry that same name for CrossFade to find it.
        /// </summary>
        [field: SerializeField, HideInInspector] public int StandByHash { get; private set; }
        [field: SerializeField, HideInInspector] public int IdleHash { get; private set; }
        [field: SerializeField, HideInInspector] public int TurningAroundHash { get; private set; }
        [field: SerializeField, HideInInspector] public int AwareHash { get; private set; }
        [field: SerializeField, HideInInspector] public int ChaseHash { get; private set; }
        [field: SerializeField, HideInInspector] public int ChaseTurningAroundHash { get; private set; }
        [field: SerializeField, HideInInspector] public int MeleeAnticipationHash { get; private set; }
        [field: SerializeField, HideInInspector] public int MeleeHash { get; private set; }
        [field: SerializeField, HideInInspector] public int FireOneShot { get; private set; }
        [field: SerializeField, HideInInspector] public int CooldownHash { get; private set; }
        [field: SerializeField, HideInInspector] public int HitStopHash { get; private set; }
        [field: SerializeField, HideInInspector] public int StunHash { get; private set; }
        [field: SerializeField, HideInInspector] public int KnockbackHash { get; private set; }
        [field: SerializeField, HideInInspector] public int DeathByCutHash { get; private set; }
        [field: SerializeField, HideInInspector] public int DeathHash { get; private set; }

        /// <summary>
        /// Returns the clip length in seconds, or 1 when no clip is assigned. For example, a 0.6
        /// second melee clip gives 0.6.
        /// </summary>
        public float DeathByCutLength => deathByCut ? deathByCut.length : 1f;
        public float DeathLength => death ? death.length : 1f;
        public float MeleeLength => melee ? melee.length : 1f;

        /// <summary>
        /// Runs in the editor when the asset is loaded or changed. The stored hashes change only
        /// when this method runs.
        /// </summary>
        private void OnValidate()
        {
            StandByHash = Animator.StringToHash(GetName(standBy));
            IdleHash = Animator.StringToHash(GetName(idle));
            TurningAroundHash = Animator.StringToHash(GetName(turningAround));
            AwareHash = Animator.StringToHash(GetName(aware));
            ChaseHash = Animator.StringToHash(GetName(chase));
            ChaseTurningAroundHash = Animator.StringToHash(GetName(chaseTurningAround));
            MeleeAnticipationHash = Animator.StringToHash(GetName(meleeAnticipation));
            MeleeHash = Animator.StringToHash(GetName(melee));
            CooldownHash = Animator.StringToHash(GetName(cooldown));
            HitStopHash = Animator.StringToHash(GetName(hitStop));
            StunHash = Animator.StringToHash(GetName(stun));
            KnockbackHash = Animator.StringToHash(GetName(knockback));
            FireOneShot = Animator.StringToHash(GetName(fireOneShot));
            DeathByCutHash = Animator.StringToHash(GetName(deathByCut));
            DeathHash = Animator.StringToHash(GetName(death));
        }

        /// <summary>
        /// An unassigned clip maps to an empty name instead of failing on null.
        /// </summary>
        private string GetName(AnimationClip clip) =>
            clip ? clip.name : string.Empty;
    }
}
