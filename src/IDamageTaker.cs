using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Something a HitBox can hit.
    /// </summary>
    public interface IDamageTaker
    {
        Transform Transform { get; }

        /// <summary>
        /// Where an attacker with attraction is pulled to.
        /// </summary>
        Transform AttractionTransform { get; }
        bool HasAttraction { get; }
        bool CanBounceOnIt { get; }
        HitInfo TakeDamage(AttackInfo info);
    }
}
