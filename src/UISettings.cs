using Shade;
using TMPro;
using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// The UI's shared look: fonts, label gradients and the colours of selectables.
    /// </summary>
    public sealed class UISettings : ScriptableObject
    {
        private const string ASSET_PATH = "Assets/Settings/Resources/UISettings.asset";

        [Tooltip("One font for each TextStyle, in its order.")]
        [SerializeField] private TMP_FontAsset[] fonts;
        [SerializeField] private VertexGradient selectedLabelGradient;
        [SerializeField] private VertexGradient deselectedLabelGradient;
        [SerializeField] private Color selectedBorderColor = Color.white;
        [SerializeField] private Color selectedFillColor = Color.white;
        [SerializeField] private Color deselectedBorderColor = Color.white;
        [SerializeField] private Color deselectedFillColor = Color.white;

        public static VertexGradient SelectedLabelGradient => Current.selectedLabelGradient;
        public static VertexGradient DeselectedLabelGradient => Current.deselectedLabelGradient;
        public static Color SelectedBorderColor => Current.selectedBorderColor;
        public static Color SelectedFillColor => Current.selectedFillColor;
        public static Color DeselectedBorderColor => Current.deselectedBorderColor;
        public static Color DeselectedFillColor => Current.deselectedFillColor;

        /// <summary>
        /// The font of a style, or null when none is set for it.
        /// </summary>
        public static TMP_FontAsset GetFont(TextStyle style)
        {
            var fonts = Current.fonts;
            return (int)style < fonts.Length ? fonts[(int)style] : null;
        }

        private static UISettings _current;
        private static UISettings Current
        {
            get
            {
                if (_current) return _current;
                // Loaded lazily from Resources and then cached, so the asset must be named
                // UISettings.
                _current = Resources.Load<UISettings>("UISettings");
                return _current;
            }
        }
    }
}
