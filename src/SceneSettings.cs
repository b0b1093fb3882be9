using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// The scenes that the game loads by path outside of a GameScene.
    /// </summary>
    public sealed class SceneSettings : ScriptableObject
    {
        private const string ASSET_PATH = "Assets/Settings/Resources/SceneSettings.asset";

        [Tooltip("Loaded in Single mode between game scenes.")]
        [SerializeField] private string loadingScenePath;
        [SerializeField] private string mainMenuScenePath;

        public static string LoadingScenePath => Current.loadingScenePath;
        public static string MainMenuScenePath => Current.mainMenuScenePath;

        private static SceneSettings _current;
        private static SceneSettings Current
        {
            get
            {
                if (_current) return _current;
                // Loaded lazily from Resources and then cached, so the asset must be named
                // SceneSettings.
                _current = Resources.Load<SceneSettings>("SceneSettings");
                return _current;
            }
        }
    }
}
