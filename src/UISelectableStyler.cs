/*
 * Restyles a selectable's border, fill and label as it gains or loses selection. Awake finds the
 * UISelectableHandler and loads colors, label gradients and font from UISettings, using per-object
 * text colors when overrideTextColor is set. OnEnable subscribes the paint methods to the
 * handler's select, pointer-enter and deselect events, and Start paints the deselected look. No
 * handler is attached to pointer exit, so the deselected look returns through the deselect event.
 * Color overrides take effect at the next paint, or at once when repaint is true.
 */
namespace Melretec.EKP
{
    using UnityEngine;
    using TMPro;
    using UnityEngine.Events;
    using Shade;

    [RequireComponent(typeof(UISelectableHandler))]
    public sealed class UISelectableStyler : UIStylerBase
    {
        [SerializeField]
        private UISelectableHandler selectableHandler;
        [SerializeField]
        private Color selectedTextColor = Color.white;
        [SerializeField]
        private Color deselectedTextColor = Color.white;
        [SerializeField]
        private TextMeshProUGUI text;
        [SerializeField]
        private TextStyle textStyle;
        [SerializeField]
        private bool overrideTextColor;
        [SerializeField]
        private Sprite borderSelected;
        [SerializeField]
        private Sprite borderDeselected;
        [SerializeField]
        private Sprite fillSelected;
        [SerializeField]
        private Sprite fillDeselected;

        /// <summary>
        /// Filled by RefreshValues during Awake; the override methods replace the color fields
        /// afterwards.
        /// </summary>
        private VertexGradient _selectedTextGradient;
        private VertexGradient _deselectedTextGradient;
        private Color _selectedBorderColor;
        private Color _selectedFillColor;
        private Color _deselectedBorderColor;
        private Color _deselectedFillColor;

        /// <summary>
        /// A call made before this object's Awake is overwritten, because RefreshValues reloads all
        /// four colors from UISettings.
        /// </summary>
        public void OverrideSelectedColors(Color borderColor, Color fillColor, bool repaint = false)
        {
            _selectedBorderColor = borderColor;
            _selectedFillColor = fillColor;

            // Repainting applies the selected look at once, even when the object is not currently
            // selected.
            if (repaint)
                OnSelected();
        }

        public void OverrideDeselectedColors(Color borderColor, Color fillColor, bool repaint = false)
        {
            _deselectedBorderColor = borderColor;
            _deselectedFillColor = fillColor;

            if (repaint)
                OnDeselected();
        }

        void Awake()
        {
            // Falls back to the handler on the same object, which RequireComponent makes sure
            // exists.
            if (!selectableHandler)
                selectableHandler = GetComponent<UISelectableHandler>();

            RefreshValues();
        }

        private void Start() => OnDeselected();

        /// <summary>
        /// OnEnable runs after Awake, so selectableHandler is resolved by the time these
        /// subscriptions are made.
        /// </summary>
        private void OnEnable()
        {
            selectableHandler.OnSelected += OnSelected;
            // Hovering paints the same look as being selected.
            selectableHandler.OnPointerEntered += OnSelected;
            selectableHandler.OnDeselected += OnDeselected;
        }

        private void OnDisable()
        {
            selectableHandler.OnSelected -= OnSelected;
            selectableHandler.OnPointerEntered -= OnSelected;
            selectableHandler.OnDeselected -= OnDeselected;
        }

        private void OnSelected()
        {
            if (border)
            {
                border.color = _selectedBorderColor;
                border.sprite = borderSelected;
            }
            
            if (fill)
            {
                fill.color = _selectedFillColor;
                fill.sprite = fillSelected;
            }

            if (text)
            {
                text.colorGradient = _selectedTextGradient;
                // The font comes from the same textStyle in both states, so it does not change
                // between selected and deselected.
                text.font = UISettings.GetFont(textStyle);
            }
        }

        private void OnDeselected()
        {
            if (border)
            {
                border.color = _deselectedBorderColor;
                border.sprite = borderDeselected;
            }
            
            if (fill)
            {
                fill.color = _deselectedFillColor;
                fill.sprite = fillDeselected;
            }

            if (text)
            {
                text.colorGradient = _deselectedTextGradient;
                text.font = UISettings.GetFont(textStyle);
            }
        }

        private void RefreshValues()
        {
            if (overrideTextColor)
            {
                // With overrideTextColor, each state uses a single-color gradient built from the
                // serialized color on all four corners.
                _selectedTextGradient = new VertexGradient(selectedTextColor);
                _deselectedTextGradient = new VertexGradient(deselectedTextColor);
            }
            else
            {
                _selectedTextGradient = UISettings.SelectedLabelGradient;
                _deselectedTextGradient = UISettings.DeselectedLabelGradient;
            }

            _selectedBorderColor = UISettings.SelectedBorderColor;
            _selectedFillColor = UISettings.SelectedFillColor;
            _deselectedBorderColor = UISettings.DeselectedBorderColor;
            _deselectedFillColor = UISettings.DeselectedFillColor;

            // Setting the font here makes the label use the style's font before the first paint in
            // Start.
            if (text)
                text.font = UISettings.GetFont(textStyle);
        }
    }
}
