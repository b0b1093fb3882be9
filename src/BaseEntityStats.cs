/*
 * Holds an entity's current health, clamped to 0..MaxHealth and refilled to MaxHealth on Awake and
 * Reset. Subclasses supply MaxHealth, whose base value is 0.
 */
using UnityEngine;


namespace Melretec.EKP
{

    public abstract class BaseEntityStats : MonoBehaviour
    {
        [SerializeField] private int currentHealth;

        public virtual int MaxHealth { get; }

        public int CurrentHealth
        {
            get => currentHealth;
            set => currentHealth = Mathf.Clamp(value, 0, MaxHealth);
        }

        /// <summary>
        /// Needs a nonzero MaxHealth; for example, 3 of 4 gives 0.75.
        /// </summary>
        public float HealthNormalized => (float)currentHealth / MaxHealth;


        /// <summary>
        /// Unity also calls a method named Reset in the editor when the component is added or
        /// reset.
        /// </summary>
        public virtual void Reset()
        {
            currentHealth = MaxHealth;
        }


        protected virtual void Awake()
        {
            Reset();
        }

        protected virtual void OnDestroy()
        {

        }
    }
}
