/*
 * Counts up from 0 to time, or down from time to 0 when reversed, and reports the count each frame
 * through OnTimerUpdated. On reaching the end it raises onTimerEnd once and disables itself.
 * OnDisable resets the count, so enabling the timer again starts a fresh run.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace Melretec.EKP
{
    public sealed class Timer : MonoBehaviour
    {
        #region Unity Methods

        /// <summary>
        /// This is also Unity's editor Reset message, so resetting the component in the inspector
        /// runs it too.
        /// </summary>
        private void Reset()
        {
            _timer = reversed ? time : 0f;
        }

        private void Start()
        {
            Reset();
            
            if (time <= 0)
            {
                Debug.LogWarning("Timer is set to 0 or less, disabling Timer component.");
                enabled = false;
            }
        }

        private void Update()
        {
            _timer += reversed ? -Time.deltaTime : Time.deltaTime;
            // The reported value can pass the end by up to a frame, such as 3.02 for a time of 3.
            OnTimerUpdated?.Invoke(_timer);
            
            if (!HasEnded())
                return;

            onTimerEnd?.Invoke();
            enabled = false;
        }

        private void OnDisable()
        {
            Reset();
        }

        #endregion
        
        #region Public Event Handlers

        public event UnityAction<float> OnTimerUpdated;

        /// <summary>
        /// Wraps the serialized UnityEvent, so listeners added in code and in the inspector share
        /// one invocation list.
        /// </summary>
        public event UnityAction OnTimerEnd
        {
            add => onTimerEnd.AddListener(value);
            remove => onTimerEnd.RemoveListener(value);
        }

        #endregion
        
        #region Private Methods

        private bool HasEnded()
        {
            if (!reversed)
                return _timer >= time;

            return _timer <= 0;
        }

        #endregion
        
        #region Inspector Fields

        [Unit(Units.Second)] [Min(0)] [SerializeField]
        private float time;

        [SerializeField]
        private bool reversed;

        [SerializeField]
        private UnityEvent onTimerEnd;

        #endregion

        #region Private Fields

        private float _timer;

        #endregion
    }
}
