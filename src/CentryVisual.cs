/*
 * Plays the Centry's effects. Particle bursts cover melee anticipation and the one-shot fire, and
 * pooled explosion and hit effects are spawned by tag through ObjectPoolerManager. States reach
 * the clip hashes through Clips.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public class CentryVisual : BaseEntityVisual
    {
        [Header("Refs")]
        [SerializeField]
        private CentryClips clips;
        [SerializeField]
        protected ParticleSystem meleeAnticipationParticleSystem;
        [SerializeField]
        protected ParticleSystem fireOneShotParticleSystem;
        [SerializeField]
        protected SpritesTrail spritesTrail;
        [SerializeField]
        private string explosionPoolTag;
        [SerializeField]
        private string hitPoolTag;

        public CentryClips Clips => clips;
        public SpritesTrail SpritesTrail => spritesTrail;

        public void PlayMeleeAnticipationVFX()
        {
            meleeAnticipationParticleSystem.Play();
        }

        public void PlayFireOneShotVFX(bool flip = false)
        {
            // The renderer's x flip is set to 1 or 0 before every play, so the caller's choice
            // applies to that burst.
            fireOneShotParticleSystem.GetComponent<ParticleSystemRenderer>().flip = new Vector3(flip ? 1 : 0, 0, 0);
            fireOneShotParticleSystem.Play();
        }

        public void PlayExplosionVFX(Vector3 position, Quaternion rotation)
        {
            ObjectPoolerManager.Spawn(explosionPoolTag, position, rotation);
        }

        public void PlayHitVFX(Vector3 position, Quaternion rotation)
        {
            ObjectPoolerManager.Spawn(hitPoolTag, controller.Center, Quaternion.identity);
        }
    }
}
