/*
 * Drives a UI Image overlay from the mecha's health. It flashes on each TakeDamageState start,
 * pulses alpha and pixelsPerUnitMultiplier while normalized health is at or below healthThreshold,
 * and fades to invisible above it. Start and OnDestroy reach MechaController.Instance to read
 * health and to add and remove OnTakeDamage, so the controller must exist for both. isActive gates
 * Update.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Melretec.EKP
{
    public class MechaDamageCanvasController : MonoBehaviour
    {
        [SerializeField] private Image image;
        [SerializeField] private float healthThreshold;

        [SerializeField]
        private float onDamageAlpha = .75f;

        [SerializeField] private float onDamagePixelsPerUnit = .4f;

        /// <summary>
        /// The min values apply at zero health and the max values at the threshold, since
        /// damageLerp runs from 0 at no health to 1 at healthThreshold.
        /// </summary>
        [SerializeField]
        private float minLowHealthAlpha = .5f;

        [SerializeField] private float minLowHealthPixelsPerUnit = .6f;

        [SerializeField] private float maxLowHealthAlpha = .3f;
        [SerializeField] private float maxLowHealthPixelsPerUnit = 1f;

        private Color color;

        private float interpolationTime;
        private bool isActive;

        private float alphaTarget;
        private float alpha;
        private float pixelsPerUnitTarget;
        private float pixelsPerUnit;

        private float damageLerp;
        private float alphaTargetLerp;

        private void Start()
        {
            color = image.color;

            if (MechaController.Instance.Stats.HealthNormalized <= healthThreshold)
            {
                isActive = true;
                CalculateDamageLerp();
            }
            else
            {
                color.a = 0f;
            }

            image.color = color;

            MechaController.Instance.TakeDamageState.OnStart += OnTakeDamage;
        }

        private void Update()
        {
            if (!isActive) return;

            CalculateDamageLerp();

            if (MechaController.Instance.Stats.HealthNormalized <= healthThreshold)
            {
                interpolationTime += Time.deltaTime * 2;
                // Example with the default fields: threshold 0.3 and health 0.15 give damageLerp
                // 0.5, so the alpha target is 0.4 and the pixels-per-unit target 0.8.
                var newAlphaTarget = Mathf.Lerp(minLowHealthAlpha, maxLowHealthAlpha, damageLerp);
                var newPixelsPerUnitTarget = Mathf.Lerp(minLowHealthPixelsPerUnit, maxLowHealthPixelsPerUnit, damageLerp);
                // interpolationTime grows by 2 per second, so sin(pi * t) completes one pulse per
                // second and pulseLerp swings between 0 and 1.
                var pulseLerp = Mathf.InverseLerp(-1, 1, Mathf.Sin(Mathf.PI * interpolationTime));

                alphaTargetLerp += Time.deltaTime / .5f;
                alphaTargetLerp = Mathf.Clamp01(alphaTargetLerp);

                alphaTarget = Mathf.Lerp(alphaTarget, Mathf.Lerp(newAlphaTarget * .25f, newAlphaTarget, pulseLerp), alphaTargetLerp);
                pixelsPerUnitTarget = Mathf.Lerp(pixelsPerUnitTarget, Mathf.Lerp(1, newPixelsPerUnitTarget, pulseLerp), alphaTargetLerp);
            }
            else
            {
                alphaTarget = 0;

                // Once faded below 0.01, Update does nothing until the next OnTakeDamage.
                if (alpha < .01f)
                {
                    isActive = false;
                    alpha = 0f;
                }
                
                pixelsPerUnitTarget = 1f;
                pixelsPerUnit = 1f;
            }

            alpha = Mathf.Lerp(alpha, alphaTarget, Time.deltaTime / .5f);

            pixelsPerUnit = Mathf.Lerp(pixelsPerUnit, pixelsPerUnitTarget, Time.deltaTime / .5f);

            color.a = alpha;
            image.color = color;
            image.pixelsPerUnitMultiplier = pixelsPerUnit;
        }

        private void OnDestroy()
        {
            MechaController.Instance.TakeDamageState.OnStart -= OnTakeDamage;
        }

        private void OnTakeDamage()
        {
            // A hit sets the flash values directly and restarts the pulse and ramp.
            isActive = true;
            alphaTargetLerp = 0f;
            alpha = onDamageAlpha;
            pixelsPerUnit = onDamagePixelsPerUnit;
            CalculateDamageLerp();
            interpolationTime = 0f;
        }

        private void CalculateDamageLerp()
        {
            damageLerp = Mathf.InverseLerp(0, healthThreshold, MechaController.Instance.Stats.HealthNormalized);
        }
    }
}
