using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;

namespace Melretec.EKP
{
    public sealed class TimeManager : MonoBehaviour
    {
        #region Variables

        private const float DEFAULT_TIME_SCALE = 1;
        
        private static TimeManager _instance;

        [SerializeField] private AnimationCurve defaultCurve;
        
        // Coroutines
        private CoroutineHandler _slowDownCoroutine;

        #endregion

        #region Properties

        public static TimeManager Instance => _instance;

        #endregion
        
        #region Functions
        
        private void Awake()
        {
            Singleton.Make(ref _instance, this);
            _slowDownCoroutine = new CoroutineHandler(this);
        }

        private void OnDisable()
        {
        }

        /// <summary>
        /// Sets the time scale to a specific value.
        /// </summary>
        /// <param name="targetScale">Target scale of time</param>
        public void SetScale(float targetScale)
        {
            // A running transition is stopped so it cannot overwrite this scale.
            _slowDownCoroutine.Stop();
            Time.timeScale = targetScale;
        }

        /// <summary>
        /// Changes the time scale to a targetScale in a specific time.
        /// </summary>
        /// <param name="duration">Duration of the transition.</param>
        /// <param name="targetScale">TargetScale of time.</param>
        /// <returns>A handler to monitor the transition.</returns>
        public CoroutineHandler SetScale(float duration, float targetScale)
        {
            // While a transition runs, new requests are ignored and the running handler is
            // returned.
            if (_slowDownCoroutine.IsActive) return _slowDownCoroutine;
            return _slowDownCoroutine.Play(SlowDownCoroutine(duration, targetScale, defaultCurve));
        }

        /// <summary>
        /// Changes the time scale to a targetScale in a specific time.
        /// </summary>
        /// <param name="duration">Duration of the transition.</param>
        /// <param name="targetScale">TargetScale of time.</param>
        /// <param name="curve">Curve of change.</param>
        /// <returns>A handler to monitor the transition.</returns>
        public CoroutineHandler SetScale(float duration, float targetScale, AnimationCurve curve)
        {
            if (_slowDownCoroutine.IsActive) return _slowDownCoroutine;
            return _slowDownCoroutine.Play(SlowDownCoroutine(duration, targetScale, curve));
        }

        private IEnumerator SlowDownCoroutine(float duration, float targetScale, AnimationCurve curve)
        {
            var initialTimeScale = Time.timeScale;
            float elapsed = 0;

            while (elapsed < duration)
            {
                // A curve value of 1 gives the initial scale and 0 gives the target. For example,
                // initial 1, target 0.2 and curve 0.5 give 0.6.
                Time.timeScale = Mathf.Lerp(targetScale, initialTimeScale, curve.Evaluate(elapsed / duration));
                yield return null;
                // Uses unscaled time, so duration is in real seconds and the loop still ends when
                // the scale reaches 0.
                elapsed += Time.unscaledDeltaTime;
            }

            Time.timeScale = targetScale;
        }

        /// <summary>
        /// Resets the time to 1, scale will be normal.
        /// </summary>
        public void ResetTimeScale()
        {
            // The running transition is stopped first so it cannot overwrite the reset.
            _slowDownCoroutine.Stop();
            Time.timeScale = DEFAULT_TIME_SCALE;
        }

        #endregion
    }
}
