using UnityEngine;

namespace Melretec
{
    /// <summary>
    /// Keeps one live instance of a component type. A destroyed instance counts as free, so a
    /// scene loaded later can hold its own.
    /// </summary>
    public static class Singleton
    {
        /// <summary>
        /// Makes the candidate the instance when no live instance exists. A duplicate destroys its
        /// game object and the call returns false.
        /// </summary>
        public static bool Make<T>(ref T instance, T candidate) where T : MonoBehaviour
        {
            if (instance && instance != candidate)
            {
                Object.Destroy(candidate.gameObject);
                return false;
            }

            instance = candidate;
            return true;
        }

        /// <summary>
        /// As Make, and the instance also survives scene loads.
        /// </summary>
        public static bool MakePersistent<T>(ref T instance, T candidate) where T : MonoBehaviour
        {
            if (!Make(ref instance, candidate)) return false;
            Object.DontDestroyOnLoad(candidate.gameObject);
            return true;
        }
    }
}
