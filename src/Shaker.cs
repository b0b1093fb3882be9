/*
 * Shakes this object's position in two styles, each run as a coroutine through CoroutineHandler.
 * Shake moves toward random points around a center for a set time, then snaps back to that center.
 * ShakeSin traces a figure-eight offset that returns to its start, and moves a RectTransform's
 * anchored position when the object has one. The inspector fields supply the default settings.
 */
using System.Collections;
using Cinemachine;
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class Shaker : MonoBehaviour
    {
        #region Public Methods

        public CoroutineHandler Shake(Vector3 center) =>
            CoroutineHandler.Start(this, ShakeForTime(center, duration, magnitude, smoothTime));

        /// <summary>
        /// Uses the given duration with the inspector magnitude and smoothTime.
        /// </summary>
        public CoroutineHandler Shake(Vector3 center, float duration)
            => CoroutineHandler.Start(this, ShakeForTime(center, duration, magnitude, smoothTime));

        public CoroutineHandler Shake(Vector3 center, float duration, float magnitude, float smoothTime)
            => CoroutineHandler.Start(this, ShakeForTime(center, duration, magnitude, smoothTime));

        #endregion
        
        #region Private Methods
        
        /// <summary>
        /// Each frame picks a random point in the XY plane, within magnitude times the x world
        /// scale of center, and SmoothDamp moves toward it. _velocity is a field, so its momentum
        /// carries into the next shake. With duration 0 the loop never runs and the object jumps
        /// straight to center.
        /// </summary>
        private IEnumerator ShakeForTime(Vector3 center, float duration, float magnitude, float smoothTime)
        {
            for (float t = 0; t < duration; t += Time.deltaTime)
            {
                Vector3 random = center + (Vector3) Random.insideUnitCircle * (magnitude * transform.lossyScale.x);
                transform.position = Vector3.SmoothDamp(transform.position, random, ref _velocity, smoothTime);
                yield return null;
            }

            // The shake ends back on center.
            transform.position = center;
        }

        #endregion
        
        #region Sin Version

        public CoroutineHandler ShakeSin(Vector3 center)
            => CoroutineHandler.Start(
                this,
                ShakeSinEnumerator(
                    center,
                    amplitude,
                    frequency,
                    duration,
                    smooth
                )
            );

        /// <summary>
        /// frequency is an int so that sin(π·frequency) is 0 at lerp 1, which brings the offset
        /// back to zero. With frequency 1, x rises to 1 and falls back, while y runs a full cycle
        /// of 0, 1, 0, -1, 0, which traces a figure-eight.
        /// </summary>
        private IEnumerator ShakeSinEnumerator(
            Vector3 center,
            float amplitude,
            int frequency,
            float duration,
            bool smooth
        )
        {
            float lerp = 0;
            bool useRectTransform = rectTransform != null;

            // The RectTransform lookup and the capture of its anchored position happen only once;
            // later calls reuse the cached values.
            if (rectTransform == null)
            {
                rectTransform = GetComponent<RectTransform>();
                useRectTransform = rectTransform != null;
                // The place before the first shake, which every shake offsets and returns to.
                if (useRectTransform) _anchoredPosition = rectTransform.anchoredPosition;
            }


            while (lerp < 1)
            {
                lerp += Time.deltaTime / duration;
                lerp = Mathf.Clamp01(lerp);
                float x = Mathf.Sin(Mathf.PI * frequency * lerp);
                float y = Mathf.Sin(Mathf.PI * frequency * 2 * lerp);

                Vector2 offset = new Vector3(
                    x * amplitude,
                    y * amplitude,
                    0f
                );

                // Shrinks the swing linearly, so at lerp 0.75 it is a quarter of amplitude.
                if (smooth)
                    offset *= 1 - lerp;

                // The offset is applied after this frame's yield, so the last pass, at lerp 1,
                // still writes its zero offset before the coroutine ends.
                yield return null;

                // UI elements are offset from their anchored position, which ignores center; other
                // objects are offset from center in world space.
                if (useRectTransform)
                    rectTransform.anchoredPosition = _anchoredPosition + offset;
                else
                    transform.position = center + (Vector3) offset;
            }
        }

        #endregion
        
        #region Inspector Fields

        [SerializeField, Header("Sin settings")]
        private float amplitude = 1;

        [SerializeField]
        private int frequency = 1;

        [SerializeField]
        private bool smooth = true;

        [SerializeField]
        private float duration;

        [SerializeField]
        private float magnitude;

        [SerializeField]
        private float smoothTime;

        #endregion

        #region Private Fields

        private RectTransform rectTransform;
        private Vector2 _anchoredPosition;
        private Vector3 _velocity;

        #endregion
    }
}
