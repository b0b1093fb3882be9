/*
 * Moves a highlight image toward whatever UIManager reports as selected. Awake caches the image
 * and its starting color and subscribes to UIManager.OnSelectedChanged. The handler retargets to
 * the selected object's RectTransform and tints the image when the selection is a non-interactable
 * Button. Update eases the position toward the target each frame using unscaled time and can
 * alternate between two colors.
 */
namespace Melretec.EKP
{
    using Sirenix.OdinInspector;
    using UnityEngine;
    using UnityEngine.UI;

    public sealed class UISelectorAnimated : MonoBehaviour
    {
        [SerializeField]
        private bool allowBlink;
        [SerializeField]
        private Color blinkColorA = Color.white;
        [SerializeField]
        private Color blinkColorB = Color.gray;
        [SerializeField]
        [Unit(Units.Fps)]
        private float blinkRate;
        [SerializeField]
        private float moveTransitionSpeed = 25.0f;
        [SerializeField]
        private Color disabledColor;

        private RectTransform _rectTransform;
        private RectTransform _targetTransform;
        private Color _defaultColor;
        private Image _imageComponent;
        private float _blinkTimer;

        private void Awake()
        {
            _imageComponent = GetComponent<Image>();
            _defaultColor = _imageComponent.color;
            UIManager.OnSelectedChanged += OnSelectedChanged;

            // The target starts as the selector itself, so it stays put until a selection arrives.
            _targetTransform = _rectTransform = transform as RectTransform;
        }

        private void OnDestroy() => UIManager.OnSelectedChanged -= OnSelectedChanged;

        private void OnSelectedChanged(GameObject selectedObject)
        {
            // A null selection, or an object without a RectTransform, keeps the previous target.
            if (!selectedObject)
                return;

            RectTransform target = selectedObject.GetComponent<RectTransform>();
            if (!target)
                return;

            _targetTransform = target;

            if (selectedObject.TryGetComponent(out Button button))
                _imageComponent.color = button.interactable ? _defaultColor : disabledColor;
        }

        void Update()
        {
            if (allowBlink)
            {
                _blinkTimer += Time.unscaledDeltaTime;

                // blinkRate counts color swaps per second: a rate of 4 swaps every 0.25 seconds.
                // With a rate of 0, 1 / 0 is infinity and no swap happens. Resetting the timer to
                // 0 drops any overshoot.
                if (_blinkTimer >= 1 / blinkRate)
                {
                    SwapColors();
                    _blinkTimer = 0;
                }
            }

            if (!_rectTransform || !_targetTransform)
                return;

            // The lerp factor is speed times frame time: at 25 and a 1/60 second frame it is about
            // 0.42, so each frame covers about 42% of the remaining gap. Unscaled time keeps the
            // selector moving when the time scale is 0.
            _rectTransform.position = Vector3.Lerp(_rectTransform.position, _targetTransform.position, moveTransitionSpeed * Time.unscaledDeltaTime);
        }

        /// <summary>
        /// A color that is neither blink color, such as the disabled tint, is replaced by
        /// blinkColorA on the next swap.
        /// </summary>
        private void SwapColors() => _imageComponent.color = _imageComponent.color == blinkColorA ? blinkColorB : blinkColorA;
    }
}
