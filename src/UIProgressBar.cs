namespace Melretec.EKP
{
    using UnityEngine;
    using UnityEngine.UI;
    using DG.Tweening;

    public sealed class UIProgressBar : MonoBehaviour
    {
        [SerializeField] 
        [Range(0.0f, 1.0f)]
        private float initialProgress = 1.0f;
        [SerializeField]
        private float delayTime = 0.25f;
        [SerializeField]
        private Ease ease;
        [SerializeField]
        private Image progressBarImage;
        [SerializeField]
        private Image delayedProgressBarImage;

        private float _progress;

        public float Progress
        {
            get => _progress;
            set
            {
                // The value is clamped to 0..1, so 1.3 is stored as 1 and -0.2 as 0.
                _progress = Mathf.Clamp01(value);

                if (progressBarImage)
                    progressBarImage.fillAmount = _progress;

                RefreshDelayedProgressBar();
            }
        }

        /// <summary>
        /// Delayed bar starts at its inspector fill: snaps if initialProgress is higher, tweens
        /// down if lower.
        /// </summary>
        private void Awake() => Progress = initialProgress;

        private void RefreshDelayedProgressBar()
        {
            if (!delayedProgressBarImage)
                return;

            // Increases snap the delayed bar up at once, ending a tween down still running.
            // Decreases tween it down over delayTime, so going from 0.8 to 0.5 shows a trailing 0.3
            // segment that shrinks.
            if (Progress > delayedProgressBarImage.fillAmount)
            {
                delayedProgressBarImage.DOKill();
                delayedProgressBarImage.fillAmount = Progress;
            }
            else
            {
                delayedProgressBarImage.DOFillAmount(Progress, delayTime).SetEase(ease);
            }
        }
    }
}
