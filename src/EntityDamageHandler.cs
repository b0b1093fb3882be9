/*
 * Makes an overlay sprite blink between two colours during a timed invulnerability window.
 * StartInvulnerability arms the timer and the blinking. Each LateUpdate counts the timer down,
 * copies the sprite and position from a reference renderer, and stops the blinking once the timer
 * has run out.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public class EntityDamageHandler : MonoBehaviour
    {
        [SerializeField]
        protected SpriteRenderer spriteRenderer;
        [SerializeField]
        protected SpriteRenderer spriteRendererReference;
        [SerializeField]
        protected bool copySpritesFromReference;

        [SerializeField]
        protected Color colorA;
        [SerializeField]
        protected Color colorB;

        [SerializeField]
        protected float blinkDuration;

        protected float blinkTime;

        public bool IsVulnerable
        {
            get { return InvulnerabilityTimer <= 0; }
        }

        public float InvulnerabilityTimer { get; private set; }

        protected bool isActive = false;

        protected float deltaLerp;

        protected void Update()
        {

        }

        protected virtual void LateUpdate()
        {
            // The check runs before the decrement, so one more blink frame follows the frame where
            // the timer reaches zero. The timer keeps going negative, which IsVulnerable still
            // reads as vulnerable.
            if (InvulnerabilityTimer <= 0) Deactivate();

            InvulnerabilityTimer -= Time.deltaTime;

            if (!isActive) return;

            deltaLerp = Mathf.PingPong(blinkTime, 1);
            blinkTime += Time.deltaTime / blinkDuration;

            spriteRenderer.sprite = spriteRendererReference.sprite;
            // The ping-pong value is snapped to 0 or 1, so the colour switches hard. With
            // blinkDuration 0.2, colorA shows for 0.1 s, then colorB for 0.2 s, then colorA for
            // 0.2 s, and so on.
            if (deltaLerp < 0.5f) deltaLerp = 0f;
            else deltaLerp = 1f;
            spriteRenderer.color = Color.Lerp(colorA, colorB, deltaLerp);

            spriteRenderer.transform.position = spriteRendererReference.transform.position;
        }

        public void StartInvulnerability(float time)
        {
            isActive = true;
            InvulnerabilityTimer = time;
            blinkTime = 0;
        }


        protected virtual void Deactivate()
        {
            isActive = false;
        }
    }
}
