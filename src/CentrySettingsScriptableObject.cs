/*
 * Stores Centry tuning values as a reusable asset derived from BaseEntitySettings, exposed through
 * read-only getters. The controller hands it to every state as the settings argument. Beyond the
 * fields it shares with CentrySettings, it carries the bounce, cooldown, clip and pool data that
 * the component lacks.
 */
using UnityEngine;

namespace Melretec.EKP
{
    [CreateAssetMenu(fileName = "CentrySettings", menuName = "Entities/Centry/Settings")]
    public sealed class CentrySettingsScriptableObject : BaseEntitySettings
    {
        [Header("Other settings")]
        [SerializeField]
        private LayerMask obstacleLayer;
        [SerializeField]
        private string explosionPoolTag;

        [Header("Damage")]
        [SerializeField]
        private float hitStopDuration = 0.25f;
        [SerializeField]
        private float knockbackDuration = 0.25f;
        [SerializeField]
        private float knockbackDisplacement = 2f;

        [Header("Range attacks")]
        [SerializeField]
        private int rangeAttackRate = 1;
        [SerializeField]
        private float rangeAttackRateTime;
        [SerializeField]
        private float rangeAttackAnticipationDuration;

        [Header("Idle")]
        [SerializeField]
        private FloatRange idleSpeed;
        [SerializeField]
        private float idleHorizontalAmplitude;
        [SerializeField]
        private float idleVerticalAmplitude;

        [Header("Aware")]
        [SerializeField]
        private float awareDuration;

        [Header("Melee")]
        [SerializeField]
        private MeleeBehaviour meleeBehaviour;
        [SerializeField]
        private bool isMeleeAttackDirectionAllAround;
        [SerializeField, Min(0)]
        private int meleeDamage;
        [SerializeField]
        private float meleeDuration;
        [SerializeField]
        private float meleeDisplacement;
        [SerializeField]
        private float meleeAnticipationDuration;
        /// <summary>
        /// Only this asset has an anticipation displacement. CentrySettings has no matching field.
        /// </summary>
        [SerializeField]
        private float meleeAnticipationDisplacement;

        [Header("Chase")]
        [SerializeField, Tooltip("Speed at which the Centry will chase the Mecha.")]
        private FloatRange chaseSpeed;

        [Header("Bounce")]
        [SerializeField]
        private float bounceGravityScale;
        [SerializeField]
        private float bounceStrength;

        [Header("Cooldown")]
        [SerializeField]
        private float cooldownTime;

        [Header("Stun")]
        [SerializeField]
        private float stunDuration;

        /// <summary>
        /// This clip set is separate from the one on CentryVisual. The states shown play hashes
        /// from the visual's set.
        /// </summary>
        [SerializeField]
        private CentryClips clips;

        #region Getters

        public LayerMask ObstacleLayer => obstacleLayer;
        public string ExplosionPoolTag => explosionPoolTag;

        public float HitStopDuration => hitStopDuration;
        public float KnockbackDuration => knockbackDuration;
        public float KnockbackDisplacement => knockbackDisplacement;

        public int RangeAttackRate => rangeAttackRate;
        public float RangeAttackRateTime => rangeAttackRateTime;
        public float RangeAttackAnticipationDuration => rangeAttackAnticipationDuration;
        /// <summary>
        /// Like ChaseSpeed, this is read from the range on each access rather than stored.
        /// </summary>
        public float IdleSpeed => idleSpeed.Random;
        public float IdleHorizontalAmplitude => idleHorizontalAmplitude;
        public float IdleVerticalAmplitude => idleVerticalAmplitude;

        public float AwareDuration => awareDuration;
        public MeleeBehaviour MeleeBehaviour => meleeBehaviour;
        public bool IsMeleeAttackDirectionAllAround => isMeleeAttackDirectionAllAround;
        public int MeleeDamage => meleeDamage;
        public float MeleeDuration => meleeDuration;
        public float MeleeDisplacement => meleeDisplacement;
        public float MeleeAnticipationDuration => meleeAnticipationDuration;
        public float MeleeAnticipationDisplacement => meleeAnticipationDisplacement;

        public float ChaseSpeed => chaseSpeed.Random;

        public float BounceGravityScale => bounceGravityScale;
        public float BounceStrength => bounceStrength;

        public float CooldownTime => cooldownTime;

        public float StunDuration => stunDuration;

        public CentryClips Clips => clips;

        #endregion
    }
}
