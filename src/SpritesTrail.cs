/*
 * Leaves a trail of fading ghost copies of a sprite while playing. Start detaches a fixed pool of
 * SpriteRenderers and queues them. While playing, FixedUpdate takes one from the queue at a steady
 * rate and copies the base sprite's look and place onto it. A coroutine then fades that ghost out
 * and returns it to the queue. When the queue is empty a ghost is skipped rather than the pool
 * growing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Melretec.EKP
{
    public class SpritesTrail : MonoBehaviour
    {
        #region Unity Methods

        private void Start()
        {
            buffer = new Queue<SpriteRenderer>();

            for (var i = 0; i < spriteRenderers.Length; i++)
            {
                spriteRenderers[i].gameObject.SetActive(false);
                // Unparenting keeps the ghosts fixed in the world while the owner moves, which is
                // also why OnDestroy destroys them itself.
                spriteRenderers[i].transform.parent = null;
                buffer.Enqueue(spriteRenderers[i]);
            }

            isPlaying = false;
        }

        private void FixedUpdate()
        {
            if (isPlaying)
            {
                // Spaces ghosts fadeDuration / count apart: with 0.15 and 5 renderers, one appears
                // every 0.03 s, and all five are out by the time the first has faded. In
                // FixedUpdate, Time.deltaTime is the fixed step.
                timer += Time.deltaTime / (fadeDuration / spriteRenderers.Length);

                if (timer >= 1)
                {
                    // Mathf.Sign gives 1 for a zero scale, so the ghost then keeps a positive x
                    // scale.
                    DequeueTrail(transform.position, (int) Mathf.Sign(flipReference.localScale.x));
                    timer = 0f;
                }
            }
        }

        private void OnDestroy()
        {
            for (var i = 0; i < spriteRenderers.Length; i++)
            {
                SpriteRenderer spriteRenderer = spriteRenderers[i];

                if (spriteRenderer)
                    Destroy(spriteRenderer.gameObject);
            }
        }

        #endregion
        
        #region Public Methods

        public void Play()
        {
            // Starting at 1 makes the first ghost appear on the next fixed step rather than after
            // a full interval.
            timer = 1f;
            isPlaying = true;
        }

        public void Stop()
        {
            timer = 0f;
            isPlaying = false;
        }

        public void DequeueTrail(Vector3 position, int horizontalDirection)
        {
            if (buffer.Count <= 0)
                return;

            SpriteRenderer spriteRenderer = buffer.Dequeue();
            spriteRenderer.sprite = baseSpriteRenderer.sprite;

            Transform spriteTransform = spriteRenderer.transform;
            spriteTransform.position = baseSpriteRenderer.transform.position + (Vector3) offset;
            spriteTransform.rotation = rotationReference.rotation;

            Vector3 scale = baseSpriteRenderer.transform.localScale;

            // Takes the size from the base sprite but the facing from horizontalDirection.
            spriteRenderer.transform.localScale = new Vector3(
                Mathf.Abs(scale.x) * horizontalDirection,
                scale.y,
                scale.z
            );
            spriteRenderer.gameObject.SetActive(true);

            StartCoroutine(TrailEnumerator(spriteRenderer));
        }

        #endregion
        
        #region Private Methods

        private IEnumerator TrailEnumerator(SpriteRenderer spriteRenderer)
        {
            float elapsedTime = 0;

            Color color = spriteRenderer.color;
            color.a = 1f;
            spriteRenderer.color = color;

            while (elapsedTime < fadeDuration)
            {
                float time = elapsedTime / fadeDuration;

                // With fade off, alpha follows 1 - t³ and stays opaque for longer: at halfway it
                // is 0.875 instead of 0.5.
                if (!fade)
                    color.a = 1f - time * time * time;
                else
                    color.a = 1f - time;

                spriteRenderer.color = color;

                elapsedTime += Time.deltaTime;
                yield return null;
            }

            spriteRenderer.gameObject.SetActive(false);
            buffer.Enqueue(spriteRenderer);
        }

        #endregion

        #region Inspector Fields

        [SerializeField]
        private SpriteRenderer baseSpriteRenderer;

        [SerializeField]
        private Transform flipReference;

        [SerializeField]
        private Transform rotationReference;

        [SerializeField]
        private float fadeDuration = 0.15f;

        [SerializeField]
        private bool fade = true;

        [SerializeField]
        private SpriteRenderer[] spriteRenderers;

        [SerializeField]
        private Vector2 offset;

        #endregion

        #region Private Fields

        private Queue<SpriteRenderer> buffer;

        private float timer;
        private bool isPlaying;

        #endregion
    }
}
