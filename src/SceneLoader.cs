using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// A component that loads a scene on request, for buttons and events.
    /// </summary>
    public abstract class SceneLoader : MonoBehaviour
    {
        /// <summary>
        /// Starts the load. Returns false when it cannot start.
        /// </summary>
        public abstract bool TryLoad();
    }
}
