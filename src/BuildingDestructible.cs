/*
 * Tracks a building's health against its settings, applies damage through HandleDamage and raises
 * hit and depletion UnityEvents through C# event accessors. When health reaches zero, the
 * settings' flag is added to the save data and the save is written. On Awake, a flag that is
 * already saved marks the building destroyed at once, unless ignoreFlag is set.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Melretec.EKP
{
    public sealed class BuildingDestructible : MonoBehaviour, IDamageHandler
    {
        [SerializeField] private BuildingSettings settings;
        /// <summary>
        /// When true, Awake ignores a saved flag and starts at full health.
        /// </summary>
        [SerializeField] private bool ignoreFlag;

        private int _health;
        /// <summary>
        /// Once set, every later hit is refused.
        /// </summary>
        private bool _destroyed;

        [SerializeField] private UnityEvent<AttackInfo, HitInfo> onHit;
        [SerializeField] private UnityEvent onHealthDepleted;

        public event UnityAction<AttackInfo, HitInfo> OnHit
        {
            add => onHit.AddListener(value);
            remove => onHit.RemoveListener(value);
        }

        public event UnityAction OnHealthDepleted
        {
            add => onHealthDepleted.AddListener(value);
            remove => onHealthDepleted.RemoveListener(value);
        }

        public BuildingSettings Settings => settings;

        public int Health
        {
            get => _health;
            // The clamp keeps health within 0..MaxHealth. For example, 3 health minus 5 damage
            // gives 0, not -2.
            private set => _health = Mathf.Clamp(value, 0, settings.MaxHealth);
        }

        public HitInfo HandleDamage(AttackInfo info)
        {
            // A hit after destruction returns FAILURE and raises no event.
            if (_destroyed) return HitInfo.FAILURE;
            Health -= info.DamageAmount;
            // onHit fires before the zero check, so on the final hit its listeners already see
            // Health as 0.
            onHit?.Invoke(info, HitInfo.SUCCESS);

            // Every hit before destruction reports success. Reaching zero saves the flag and writes
            // the save file immediately.
            if (Health > 0) return HitInfo.SUCCESS;

            // Building is destroyed
            _destroyed = true;
            SaveManager.SaveData.AddFlag(settings.Flag);
            SaveManager.WriteSaveData();
            // Depletion is raised only after the save file has been written.
            onHealthDepleted?.Invoke();

            return HitInfo.SUCCESS;
        }

        private void Awake()
        {
            if (!ignoreFlag && SaveManager.SaveData.HasFlag(settings.Flag))
            {
                Health = 0;
                _destroyed = true;
                // Only listeners added before this Awake hear this depletion.
                onHealthDepleted?.Invoke();
                return;
            }

            Health = settings.MaxHealth;
        }

        public bool IsDestroyed() => Health == 0;
    }
}
