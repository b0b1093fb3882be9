/*
 * Pickup that reacts when a collider with a MechaController, on itself or its parent, enters its
 * trigger. It gives that mecha a weapon with ammo, missiles or a shield according to powerUpType,
 * spawns the pick effect from the pool and then hides itself so the pool can reuse it.
 */
using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Pickable ammo object. 
    /// Params: tag of the pick VFX, the type of ammo, an index to identify it, an ammo count.
    /// </summary>
    public class Ammo : MonoBehaviour, IPooledObject
    {
        [SerializeField] private string pickTag;
        [SerializeField] private int index;
        [SerializeField] private int ammo;
        [SerializeField] private PowerUpType powerUpType;

        /// <summary>
        /// Called by the pool on reuse; the upward impulse of 30 is applied only when a Rigidbody2D
        /// is present.
        /// </summary>
        public void OnSpawn()
        {
            gameObject.SetActive(true);
            Rigidbody2D rb = GetComponent<Rigidbody2D>();
            if (rb != null)
                rb.AddForce(Vector2.up * 30, ForceMode2D.Impulse);
        }

        private void OnTriggerEnter2D(Collider2D col)
        {
            MechaController m = col.GetComponent<MechaController>();

            // Falls back to the parent so that touching a child collider of the mecha still counts
            // as a pickup.
            if (m == null && col.transform.parent != null)
                m = col.transform.parent.GetComponent<MechaController>();

            if (m != null)
            {
                // A powerUpType not listed here gives the mecha nothing, but the pickup still
                // plays its effect and disappears.
                switch (powerUpType)
                {
                    case PowerUpType.Weapon:
                        m.Shooter.PickupWeapon(index, ammo);
                        break;
                    case PowerUpType.Missiles:
                        m.MissilesLauncher.Pickup(ammo);
                        break;
                    case PowerUpType.Shield:
                        m.PickupShield();
                        break;
                }
                ObjectPoolerManager.Spawn(pickTag, transform.position, Quaternion.identity);
                gameObject.SetActive(false);
            }
        }
    }
}
