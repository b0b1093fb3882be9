using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Shoot the main bullet. You can adjust its rate, speed, type of bullet, triggerpoint location, also manages Ammo.
    /// </summary>
    public class Gun : Weapon
    {
        [SerializeField] private bool isOneShot;
        [SerializeField] private float rateTime = 0.25f;
        [SerializeField] private float speed = 1f;
        [SerializeField] private bool infinity;
        [SerializeField] private ParticleSystem fireParticleSystem;
        [SerializeField] Transform triggerPoint;
        [SerializeField] private string bulletPoolTag;
        [SerializeField] private float offset;

        private float offsetSign = 1f;
        protected Transform target;
        protected int ammo;

        public override bool IsOneShot => isOneShot;
        public override float RateTime => rateTime;

        public override int Ammo
        {
            // -1 means unlimited ammo. In that case the zero check in Trigger never blocks.
            get { return infinity ? -1 : ammo; }
            set { ammo = value; }
        }

        public override void SetTarget(Transform target)
        {
            this.target = target;
        }

        public override void Trigger()
        {
            // Trigger fires one shot at once, then, unless the gun is one-shot, UpdateRate repeats it
            // every RateTime while the gun is active.
            if (Ammo == 0)
                return;

            base.Trigger();
            MakeDamage();
            // A one-shot gun fires once per Trigger.
            if (isOneShot) Stop();
        }

        protected override void MakeDamage()
        {
            // A count of -1 is never decremented.
            if (Ammo != -1)
                ammo--;

            OnShot?.Invoke();

            // Carrier inertia is added only when it does not oppose the shot. When moving backward
            // while firing forward, the bullet keeps its plain speed instead of being slowed.
            if (Vector3.Dot(Inertia, direction * speed) < 0)
                SpawnBullet(direction * speed);
            else
                SpawnBullet(direction * speed + Inertia);

            // Stop repeating once the last round has been fired.
            if (Ammo == 0)
                Stop();
        }

        private void FixedUpdate()
        {
            UpdateRate();
        }

        private void SpawnBullet(Vector2 force)
        {
            fireParticleSystem.Play();

            offsetSign *= -1;
            GameObject g = ObjectPoolerManager.Spawn(bulletPoolTag, triggerPoint.position, Quaternion.LookRotation(force.normalized));

            Bullet b = g.GetComponent<Bullet>();
            if (b != null)
                b.Trigger(force + (Vector2)transform.up * UnityEngine.Random.Range(-offset, offset));
            else
            {
                // A pooled object without a Bullet is aimed along the gun direction. If it has a
                // Missile, that missile homes on the current target.
                g.transform.right = direction;
                Missile missile = g.GetComponent<Missile>();
                if (missile != null)
                    missile.Trigger(target);
            }
        }
    }
}
