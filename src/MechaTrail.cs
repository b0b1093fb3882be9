/*
 * Spawns fading afterimages of the mech while physics Turbo is set, recycling a fixed pool of
 * child sprite renderers. Enable sets the spawn interval and turns Update on. Update accumulates
 * time and, each time the interval passes, DequeueTrail copies the current sprite, position and
 * facing onto a pooled renderer and starts FadeTrail, which fades it over 0.3 s and returns it to
 * the queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class MechaTrail : MonoBehaviour
    {
        [SerializeField]
        private MechaController controller;

        [SerializeField]
        private SpriteRenderer baseSpriteRenderer;

        [SerializeField]
        private float trailOffset;

        private MaterialPropertyBlock _materialPropertyBlock;

        private Vector3[] _trailSegments;

        private Vector3[] _trailSegmentsVelocity;

        private Queue<SpriteRenderer> _trailBuffer;

        private float _time;

        private float _factor;

        private float _timer;

        /// <summary>
        /// Inactive children are included, so hidden renderers join the pool too; its size never
        /// changes afterwards.
        /// </summary>
        private void Awake()
        {
            // The afterimage renderers are this object's children.
            _trailBuffer = new Queue<SpriteRenderer>(GetComponentsInChildren<SpriteRenderer>(true));
        }

        public void UpdateTimer()
        {
        }

        public void Update()
        {
            if (controller.Physics.Turbo == false)
            {
                return;
            }

            // Spawns when _timer passes _time: with the defaults 1 and 0.02, each 60 fps frame
            // adds about 0.83, so an afterimage appears every second frame.
            _timer += Time.deltaTime / _factor;

            if (_timer <= _time)
            {
                return;
            }

            _timer = 0;

            DequeueTrail();
        }

        private void DequeueTrail()
        {
            // While every renderer is still fading the queue is empty and this spawn is skipped.
            if (!_trailBuffer.TryDequeue(out var spriteRenderer))
            {
                return;
            }

            spriteRenderer.sprite = baseSpriteRenderer.sprite;

            var spriteRendererTransform = spriteRenderer.transform;

            spriteRendererTransform.position = controller.transform.position + Vector3.up * trailOffset;

            var spriteRendererScale = spriteRendererTransform.localScale;

            // Forces the sign of x scale to match HorizontalDirection so the afterimage faces like
            // the mech.
            spriteRendererTransform.localScale = new Vector3
            {
                x = Mathf.Abs(spriteRendererScale.x) * controller.Physics.HorizontalDirection,
                y = spriteRendererScale.y,
                z = spriteRendererScale.z
            };

            spriteRenderer.gameObject.SetActive(true);

            StartCoroutine(FadeTrail(spriteRenderer));
        }

        private IEnumerator FadeTrail(SpriteRenderer spriteRenderer)
        {
            var elapsedTime = 0f;
            var waitTime = 0.3f;
            var color = spriteRenderer.color;

            color.a = 1;
            spriteRenderer.color = color;

            while (elapsedTime < waitTime)
            {
                color.a = 1 - elapsedTime / waitTime;
                spriteRenderer.color = color;

                elapsedTime += Time.deltaTime;

                yield return null;
            }

            // Disabling this component leaves running coroutines alive, so fades still finish and
            // return their renderers.
            spriteRenderer.gameObject.SetActive(false);
            _trailBuffer.Enqueue(spriteRenderer);
        }

        public void Enable(float time = 1f, float factor = 0.02f)
        {
            _time = time;
            _factor = factor;

            enabled = true;
        }

        public void Disable()
        {
            enabled = false;
        }
    }
}
