using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// A one-way platform that a character can drop through.
    /// </summary>
    public interface IPlatform
    {
        /// <summary>
        /// Lets the collider pass through the platform for a while.
        /// </summary>
        void FallThrough(Collider2D entity);
        bool CanFallThrough();
    }
}
