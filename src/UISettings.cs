/*
 * Holds the UI's shared fonts, label gradients, border and fill colours, canvas-scaler values and
 * FMOD event references in one ScriptableObject, and exposes each through a static property so
 * callers need no reference to the asset. Every static accessor goes through Current. On first
 * use, Current loads the asset from a Resources folder and caches it in a static field. GetFont
 * maps a TextStyle to a font by the style's numeric value.
 */
using FMODUnity;
using Shade;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Melretec.EKP
{
    /// <summary>
    /// The UI's shared look and sound: fonts, label gradients, colours of panels and selectables,
    /// canvas scaling and the select and submit sounds.
    /// </summary>
    public sealed class UISettings : ScriptableObject
    {
        private const string ASSET_PATH = "Assets/Settings/Resources/UISettings.asset";

        /// <summary>
        /// The array is indexed by each TextStyle's integer value, so reordering either the enum or
        /// this array changes which font a style gets.
        /// </summary>
        [Tooltip("One font for each TextStyle, in its order.")]
        [SerializeField] private TMP_FontAsset[] fonts;
        [SerializeField] private VertexGradient selectedLabelGradient;
        [SerializeField] private VertexGradient deselectedLabelGradient;
        [SerializeField] private Color selectedBorderColor = Color.white;
        [SerializeField] private Color selectedFillColor = Color.white;
        [SerializeField] private Color deselectedBorderColor = Color.white;
        [SerializeField] private Color deselectedFillColor = Color.white;
        [SerializeField] private Color panelBorderColor = Color.white;
        [SerializeField] private Color panelFillColor = Color.white;
        [SerializeField] private Vector2 referenceResolution = new Vector2(1920, 1080);
        [SerializeField] private float referencePixelsPerUnit = 100;
        [SerializeField] private CanvasScaler.ScaleMode scaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        [SerializeField] private EventReference selectAudioEvent;
        [SerializeField] private EventReference submitAudioEvent;
        [SerializeField] private EventReference submitFailAudioEvent;

        /// <summary>
        /// Each accessor reads the cached asset, so the first one touched pays for the Resources
        /// load.
        /// </summary>
        public static VertexGradient SelectedLabelGradient => Current.selectedLabelGradient;
        public static VertexGradient DeselectedLabelGradient => Current.deselectedLabelGradient;
        public static Color SelectedBorderColor => Current.selectedBorderColor;
        public static Color SelectedFillColor => Current.selectedFillColor;
        public static Color DeselectedBorderColor => Current.deselectedBorderColor;
        public static Color DeselectedFillColor => Current.deselectedFillColor;
        public static Color PanelBorderColor => Current.panelBorderColor;
        public static Color PanelFillColor => Current.panelFillColor;
        public static Vector2 ReferenceResolution => Current.referenceResolution;
        public static float ReferencePixelsPerUnit => Current.referencePixelsPerUnit;
        public static CanvasScaler.ScaleMode ScaleMode => Current.scaleMode;
        public static EventReference SelectAudioEvent => Current.selectAudioEvent;
        public static EventReference SubmitAudioEvent => Current.submitAudioEvent;
        public static EventReference SubmitFailAudioEvent => Current.submitFailAudioEvent;

        /// <summary>
        /// The font of a style, or null when none is set for it.
        /// </summary>
        public static TMP_FontAsset GetFont(TextStyle style)
        {
            var fonts = Current.fonts;
            // A style past the end of the array gives null instead of throwing: with three fonts,
            // a style whose value is 3 returns null.
            return (int)style < fonts.Length ? fonts[(int)style] : null;
        }

        private static UISettings _current;
        private static UISettings Current
        {
            get
            {
                // Unity's object truth test treats a destroyed asset as missing, so a later call
                // loads it again; a failed load leaves the field null and is retried on the next
                // call.
                if (_current) return _current;
                // Loaded lazily from Resources and then cached, so the asset must be named
                // UISettings.
                _current = Resources.Load<UISettings>("UISettings");
                return _current;
            }
        }
    }
}
