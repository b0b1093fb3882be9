using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Something Ian can use when he is near it, with a hint shown while it is the nearest.
    /// </summary>
    public interface IInteractable
    {
        Transform Transform { get; }
        Object Object { get; }
        void Interact();
        void ShowHint();
        void HideHint();

        /// <summary>
        /// False once the object is destroyed.
        /// </summary>
        bool Exists();
    }
}
