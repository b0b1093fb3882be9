using UnityEngine;

namespace Melretec
{
    /// <summary>
    /// Loads a project-wide asset from Resources once and keeps it in the caller's cache.
    /// </summary>
    public static class SingletonAsset
    {
        /// <summary>
        /// The cached asset, else the one named assetName in Resources. assetPath is where the
        /// editor keeps the file.
        /// </summary>
        public static T Get<T>(ref T cache, string assetName, string assetPath) where T : ScriptableObject
        {
            if (cache) return cache;
            cache = Resources.Load<T>(assetName);
            return cache;
        }
    }
}
