/*
 * Holds the two camera-area objects behind static properties, which load the asset named
 * "CameraSettings" from Resources on first access and then cache it.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class CameraSettings : ScriptableObject
    {
        private const string ASSET_PATH = "Assets/Settings/Resources/CameraSettings.asset";

        [SerializeField] private GameObject ianCameraArea;
        [SerializeField] private GameObject mechaCameraArea;

        public static GameObject IanCameraArea => Current.ianCameraArea;
        public static GameObject MechaCameraArea => Current.mechaCameraArea;

        private static CameraSettings _current;
        private static CameraSettings Current
        {
            get
            {
                // Unity's bool conversion also treats a destroyed asset as missing, so the asset
                // is loaded again in that case. If loading fails, _current stays null.
                if (_current) return _current;
                _current = Resources.Load<CameraSettings>("CameraSettings");
                return _current;
            }
        }
    }
}
