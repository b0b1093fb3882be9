/*
 * Colors a panel's border and fill images. Awake loads the default colors from UISettings and
 * Start applies them. OverrideColors replaces both colors and applies them at once.
 */
namespace Melretec.EKP
{
    using UnityEngine;

    public sealed class UIPanelStyler : UIStylerBase
    {
        private Color _borderColor;
        private Color _fillColor;

        public void OverrideColors(Color borderColor, Color fillColor)
        {
            _borderColor = borderColor;
            _fillColor = fillColor;

            // An override made after Awake survives Start, because Start applies the stored fields
            // rather than reloading UISettings.
            RefreshImages();
        }

        void Awake()
        {
            _borderColor = UISettings.PanelBorderColor;
            _fillColor = UISettings.PanelFillColor;
        }

        private void Start() => RefreshImages();

        private void RefreshColors()
        {
            _borderColor = UISettings.PanelBorderColor;
            _fillColor = UISettings.PanelFillColor;
        }

        private void RefreshImages()
        {
            // Either image may be unassigned; a missing one is skipped.
            if (border)
                border.color = _borderColor;

            if (fill)
                fill.color = _fillColor;
        }
    }
}
