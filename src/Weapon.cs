/*
 * Base weapon that Trigger activates and Stop deactivates. While it is active, a subclass that
 * calls UpdateRate each step gets MakeDamage every RateTime seconds. Subclasses supply RateTime,
 * Ammo, the one-shot flag and the damage itself, and direction follows the flip state.
 */
using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Base weapon that, while active, deals damage repeatedly with an adjustable cooldown.
    /// </summary>
    public abstract class Weapon : MonoBehaviour, IAttackHandler
    {
        protected System.Action OnShot;
        protected bool flip;
        protected float rateTimer;        

        public abstract bool IsOneShot { get; }
        public abstract float RateTime { get; }
        public abstract int Ammo { get; set; }

        /// <summary>
        /// The transform's right axis, reversed when flipped.
        /// </summary>
        public virtual Vector3 direction => transform.right * (flip ? -1 : 1);

        public virtual bool IsActive { get; protected set; }
        public virtual Vector3 Inertia { get; set; }

        public abstract void SetTarget(Transform target);

        public virtual void Trigger()
        {
            // Resetting here makes the first timed tick come a full RateTime after Trigger.
            rateTimer = 0f;
            IsActive = true;
        }

        public virtual void Stop()
        {
            IsActive = false;
        }

        public virtual void Flip(bool value)
        {
            flip = value;
        }

        public virtual void UpdateRate()
        {
            if (!IsActive)
                return;
            rateTimer += Time.deltaTime;

            // Any time left over is dropped on reset. With RateTime 0.25 and 0.02 s steps, the
            // 13th step reaches 0.26, so ticks come every 0.26 s.
            if (rateTimer >= RateTime)
            {
                rateTimer = 0f;
                MakeDamage();
            }
        }

        protected virtual void MakeDamage() { }

        public virtual void SetOnShot(System.Action action)
        {
            OnShot = action;
        }

        public virtual void HandleAttack(IDamageTaker damageTaker) { }
    }
}
