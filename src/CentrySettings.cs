/*
 * Holds the Centry's tuning values on a scene component. The aware and chase states read it
 * through CentryController.NewSettings, and CentryStats reads it for maximum health. Many fields
 * repeat those of CentrySettingsScriptableObject, which other code such as the bounce state reads
 * instead. Changing a value in one place does not change the other.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public class CentrySettings : MonoBehaviour
    {
        [SerializeField]
        public int health;

        [SerializeField]
        private float hitStopDuration = 0.25f;
        [SerializeField]
        private float knockbackDuration = 0.25f;
        [SerializeField]
        private float knockbackDisplacement = 2f;

        [SerializeField]
        private int rangeAttackRate = 1;
        [SerializeField]
        private float rangeAttackRateTime;
        [SerializeField]
        private float rangeAttackAnticipationDuration;
        [SerializeField]
        private LayerMask obstacleLayer;

        /// <summary>
        /// idleSpeed and chaseSpeed are ranges. Their getters return .Random on each access instead
        /// of a stored number, so the chase state reads ChaseSpeed once in Start and keeps that
        /// speed.
        /// </summary>
        [SerializeField]
        private FloatRange idleSpeed;
        [SerializeField]
        private float idleHorizontalAmplitude;
        [SerializeField]
        private float idleVerticalAmplitude;

        [SerializeField]
        private float awareDuration;

        [SerializeField]
        private MeleeBehaviour meleeBehaviour;
        [SerializeField]
        private bool isMeleeAttackDirectionAllAround;
        /// <summary>
        /// Min(0) clamps only in the inspector. Values set from code are not checked.
        /// </summary>
        [SerializeField, Min(0)]
        private int meleeDamage;
        [SerializeField]
        private float meleeDuration;
        [SerializeField]
        private float meleeDisplacement;
        [SerializeField]
        private float meleeAnticipationDuration;

        [SerializeField]
        private FloatRange chaseSpeed;

        [SerializeField]
        private float stunDuration;

        #region Getters

        public int Health => health;
        public float AwareDuration => awareDuration;
        public float ChaseSpeed => chaseSpeed.Random;
        public MeleeBehaviour MeleeBehaviour => meleeBehaviour;
        public bool IsMeleeAttackDirectionAllAround => isMeleeAttackDirectionAllAround;
        public int MeleeDamage => meleeDamage;
        public float MeleeDuration => meleeDuration;
        public float MeleeDisplacement => meleeDisplacement;
        public float MeleeAnticipationDuration => meleeAnticipationDuration;
        public int RangeAttackRate => rangeAttackRate;
        public float RangeAttackRateTime => rangeAttackRateTime;
        public float RangeAttackAnticipationDuration => rangeAttackAnticipationDuration;
        public float IdleSpeed => idleSpeed.Random;
        public float IdleHorizontalAmplitude => idleHorizontalAmplitude;
        public float IdleVerticalAmplitude => idleVerticalAmplitude;
        public float HitStopDuration => hitStopDuration;
        public float KnockbackDuration => knockbackDuration;
        public float KnockbackDisplacement => knockbackDisplacement;
        public float StunDuration => stunDuration;
        public LayerMask ObstacleLayer => obstacleLayer;

        #endregion
    }
}
