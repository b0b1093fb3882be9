using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// An interface implemented by a Unity object, so code holding the interface can tell when the
    /// object is destroyed.
    /// </summary>
    public interface IUnityObject
    {
        Object Object { get; }

        /// <summary>
        /// False once the object is destroyed.
        /// </summary>
        bool Exists();
    }
}
