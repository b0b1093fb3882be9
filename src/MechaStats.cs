/*
 * Holds the mecha's run-time counters. It tracks dodge timing, jump count and the shield, which is
 * clamped to the configured maximum and refilled on reset. Maximum health and shield come from the
 * serialized `MechaSettings` rather than the base class.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class MechaStats : BaseEntityStats
    {
        public float LastDodgeTime { get; set; }
        /// <summary>
        /// The comparison is strict. With `LastDodgeTime` at 0 from `Start` and a 1 s cooldown,
        /// dodging becomes possible only after `Time.time` passes 1.
        /// </summary>
        public bool CanDodge => newSettings.DodgeCooldownTime < Time.time - LastDodgeTime;
        public bool ShieldAvailable => CurrentShield > 0;
        
        public ushort JumpCount { get; set; }

        [SerializeField] private MechaSettings newSettings;

        public override int MaxHealth => newSettings.Health;
        [SerializeField] private int currentShield;
        /// <summary>
        /// The setter clamps to the range 0 to `MaxShield`. With a max of 3, setting 5 stores 3 and
        /// setting -2 stores 0.
        /// </summary>
        public int CurrentShield { get => currentShield; set => currentShield = Mathf.Clamp(value, 0, MaxShield); }
        public int MaxShield => newSettings.Shield;
        
        public float ShieldRecoveryLerp { get; set; }

        protected override void Awake()
        {
            base.Awake();

            SceneManager.OnBeforeLoadGameScene += OnBeforeLoadGameScene;
        }

        public override void Reset()
        {
            base.Reset();
            // Writes the field directly, restoring a full shield.
            currentShield = MaxShield;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            SceneManager.OnBeforeLoadGameScene -= OnBeforeLoadGameScene;
        }

        private void OnBeforeLoadGameScene()
        {
        }

        private void Start()
        {
            LastDodgeTime = 0;
        }
    }
}
