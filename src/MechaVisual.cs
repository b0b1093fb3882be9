/*
 * Supplies the mech's visual parts, such as clips, particles, sprite trails, the sprite transform
 * and dust, to the states, and runs a blink overlay. While a blink is active, LateUpdate copies
 * the current sprite of a body reference renderer and of the first active torso reference onto two
 * overlay renderers, then tints them between BlinkColor and clear according to the blink type.
 * Blink starts or restarts the effect, and StopBlink or the end of a finite blink stops it. Ground
 * dust is spawned from an object pool by tag, while the dust trail is one particle system that is
 * moved and played.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public class MechaVisual : BaseEntityVisual
    {
        [SerializeField]
        private SpriteRenderer spriteRenderer;
        
        [SerializeField]
        private SpriteRenderer torsoSpriteRenderer;

        [SerializeField]
        private SpriteRenderer spriteRendererReference;

        [SerializeField]
        private SpriteRenderer spriteRendererTorso1Reference;

        [SerializeField]
        private SpriteRenderer spriteRendererTorso2Reference;

        [SerializeField]
        private SpriteRenderer spriteRendererTorso3Reference;

        [SerializeField]
        private SpriteRenderer spriteRendererTorso4Reference;

        [SerializeField]
        private SpriteRenderer shield;

        [SerializeField]
        private MechaClips clips;
        
        [SerializeField]
        private MechaParticles particles;

        [SerializeField]
        private ParticleSystem meleeChargeParticleSystem;

        [SerializeField]
        private ParticleSystem shieldParticleSystem;

        [SerializeField]
        protected SpritesTrail spritesTrail;

        [SerializeField]
        protected SpritesTrail dodgeSpritesTrail;
        
        [SerializeField]
        private Transform spriteTransform;

        [SerializeField]
        private ParticleSystem dustTrailParticles;

        [Header("Pool")]
        [SerializeField]
        private string dustGroundPoolTag;

        /// <summary>
        /// Normalized blink progress: each frame adds deltaTime / blinkDuration, so 1 is reached
        /// after blinkDuration seconds.
        /// </summary>
        private float blinkTime;

        private float blinkDuration;

        private bool isBlinking;

        /// <summary>
        /// Read only by the Fade type; the other types end at 1 in any case.
        /// </summary>
        private bool isBlinkInfinite;

        private BlinkType blinkType;

        public MechaClips Clips => clips;

        public MechaParticles Particles => particles;

        public ParticleSystem MeleeChargeParticleSystem => meleeChargeParticleSystem;

        public ParticleSystem ShieldParticleSystem => shieldParticleSystem;

        public SpritesTrail SpritesTrail => spritesTrail;

        public SpritesTrail DodgeSpritesTrail => dodgeSpritesTrail;

        public Transform SpriteTransform => spriteTransform;

        public ParticleSystem DustTrailParticles => dustTrailParticles;

        public bool IsBlinking => isBlinking;

        /// <summary>
        /// Overlay tint at progress 0; every blink type lerps from it toward Color.clear.
        /// </summary>
        public Color BlinkColor { get; set; }

        /// <summary>
        /// Runs after this frame's animation is applied, so the copied sprites match the current
        /// frame.
        /// </summary>
        private void LateUpdate()
        {
            UpdateBlink();
        }

        public void UpdateBlink()
        {
            // With no blink running nothing is touched, so the overlays keep their last sprites
            // and colors.
            if (isBlinking)
            {
                spriteRenderer.sprite = spriteRendererReference.sprite;

                // Torso references are tried in order 1 to 4 and the first active one wins; with
                // none active the torso overlay shows nothing.
                if (spriteRendererTorso1Reference.gameObject.activeSelf)
                {
                    torsoSpriteRenderer.sprite = spriteRendererTorso1Reference.sprite;
                }
                else if (spriteRendererTorso2Reference.gameObject.activeSelf)
                {
                    torsoSpriteRenderer.sprite = spriteRendererTorso2Reference.sprite;
                }
                else if (spriteRendererTorso3Reference.gameObject.activeSelf)
                {
                    torsoSpriteRenderer.sprite = spriteRendererTorso3Reference.sprite;
                }
                else if (spriteRendererTorso4Reference.gameObject.activeSelf)
                {
                    torsoSpriteRenderer.sprite = spriteRendererTorso4Reference.sprite;
                }
                else
                {
                    torsoSpriteRenderer.sprite = null;
                }
    
                switch (blinkType)
                {
                    case BlinkType.TwiceHard:
                        UpdateBlinkTwiceHard();
                        return;

                    case BlinkType.FadeOneShot:
                        UpdateBlinkFadeOneShot();
                        return;

                    case BlinkType.Fade:
                        UpdateBlinkFade();
                        return;
                }
            }
        }

        private void UpdateBlinkTwiceHard()
        {
            blinkTime = Mathf.Clamp01(blinkTime);

            // RoundToInt of sin(pi * t) is 0 or 1, so the color snaps: sin exceeds 0.5 for t
            // between 1/6 and 5/6, giving clear in the middle and BlinkColor near both ends; with
            // 0.25 s, clear lasts from about 0.04 to 0.21 s.
            spriteRenderer.color = Color.Lerp(
                BlinkColor,
                Color.clear,
                Mathf.RoundToInt(Mathf.Sin(Mathf.PI * blinkTime))
            );

            torsoSpriteRenderer.color = Color.Lerp(
                BlinkColor,
                Color.clear,
                Mathf.RoundToInt(Mathf.Sin(Mathf.PI * blinkTime))
            );

            // StopBlink also drops both overlay sprites.
            if (blinkTime >= 1)
            {
                StopBlink();
            }

            blinkTime += Time.deltaTime / blinkDuration;
        }

        private void UpdateBlinkFadeOneShot()
        {
            // Linear fade from BlinkColor at 0 to clear at 1.
            spriteRenderer.color = Color.Lerp(
                BlinkColor,
                Color.clear,
                blinkTime
            );

            torsoSpriteRenderer.color = Color.Lerp(
                BlinkColor,
                Color.clear,
                blinkTime
            );

            // Stops on the frame drawn fully clear; the body overlay keeps its sprite, now
            // invisible, and only the torso sprite is dropped.
            if (blinkTime >= 1)
            {
                isBlinking = false;
                torsoSpriteRenderer.sprite = null;
            }

            blinkTime += Time.deltaTime / blinkDuration;
            blinkTime = Mathf.Clamp01(blinkTime);
        }

        private void UpdateBlinkFade()
        {
            // PingPong runs clear at 1 and back to BlinkColor at 2, so a full cycle takes twice
            // blinkDuration, 0.5 s with the default 0.25 s.
            spriteRenderer.color = Color.Lerp(
                BlinkColor,
                Color.clear,
                Mathf.PingPong(blinkTime, 1)
            );

            torsoSpriteRenderer.color = Color.Lerp(
                BlinkColor,
                Color.clear,
                Mathf.PingPong(blinkTime, 1)
            );

            // A finite fade stops after one pass to clear; an infinite one runs until StopBlink or
            // a new Blink call.
            if (blinkTime >= 1 && isBlinkInfinite == false)
            {
                isBlinking = false;
                torsoSpriteRenderer.sprite = null;
            }

            blinkTime += Time.deltaTime / blinkDuration;
        }

        public void StopBlink()
        {
            isBlinking = false;
            spriteRenderer.sprite = null;
            torsoSpriteRenderer.sprite = null;
        }

        public void Blink(BlinkType type, float duration = 0.25f, bool infinite = false)
        {
            // Progress is reset, so calling Blink during a blink restarts it with the new
            // settings.
            blinkDuration = duration;
            blinkType = type;
            isBlinking = true;
            isBlinkInfinite = infinite;
            blinkTime = 0.0f;
        }

        public void EnableWeapon(bool value)
        {
            // Sets the Animator bool parameter IsWeaponActive.
            animator.SetBool("IsWeaponActive", value);
        }

        public void EnableShield(bool value)
        {
            shield.enabled = value;
        }

        public void PlayDustGroundVFX()
        {
            PlayDustGroundVFX(controller.transform.position, Quaternion.identity);
        }

        public void PlayDustGroundVFX(Vector3 position, Quaternion rotation)
        {
            // Ground dust is a pooled object spawned by tag at the given pose.
            ObjectPoolerManager.Spawn(dustGroundPoolTag, position, rotation);
        }

        public void PlayDustGroundTrailVFX()
        {
            PlayDustGroundTrailVFX(controller.transform.position, Quaternion.identity);
        }

        public void PlayDustGroundTrailVFX(Vector3 position, Quaternion rotation)
        {
            // The single dust trail system is moved to the given pose, so a new call relocates any
            // trail already playing.
            DustTrailParticles.Play();
            DustTrailParticles.transform.position = position;
            DustTrailParticles.transform.rotation = rotation;
        }

        public void StopPlayDustGroundTrailVFX()
        {
        }
    }
}
