using UnityEngine;

namespace Melretec.EKP
{
    public sealed class SaveSettings : ScriptableObject
    {
        private const string ASSET_PATH = "Assets/Settings/Resources/SaveSettings.asset";

        [Tooltip("Logs save writes.")]
        [SerializeField] private bool log;

        public static bool Log => Current.log;

        private static SaveSettings _current;
        private static SaveSettings Current
        {
            get
            {
                if (_current) return _current;
                // Loaded lazily from Resources and then cached, so the asset must be named
                // SaveSettings.
                _current = Resources.Load<SaveSettings>("SaveSettings");
                return _current;
            }
        }
    }
}
