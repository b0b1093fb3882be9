/*
 * Shows a building's damage state. It sets the sprite from the settings by current health at Start
 * and again after each successful hit, plays the hit particles and punches the transform along the
 * hit direction. It subscribes to the building's OnHit in Awake and unsubscribes in OnDestroy.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace Melretec.EKP
{
    [RequireComponent(typeof(SpriteRenderer))]
    public sealed class BuildingDestructibleVisual : MonoBehaviour
    {
        [SerializeField] private BuildingDestructible building;
        [SerializeField] private ParticleSystem hitParticles;

        [SerializeField, Unit(Units.Second)] private float duration = 0.2f;
        [SerializeField, Range(0f, 2f)] private float force = 0.375f;
        [SerializeField, Range(0, 10)] private int vibrato = 5;
        [SerializeField, Range(0, 1f)] private float elasticity = 0.3f;

        private SpriteRenderer _spriteRenderer;

        private void Awake()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
            building.OnHit += OnHit;
        }

        private void OnDestroy() => building.OnHit -= OnHit;

        /// <summary>
        /// For objects loaded together, every Awake runs before any Start, so the building's health
        /// is already set here.
        /// </summary>
        private void Start() => _spriteRenderer.sprite = building.Settings.GetSprite(building.Health);

        private void OnHit(AttackInfo attackInfo, HitInfo hitInfo)
        {
            // Only successful hits change the visuals.
            if (!hitInfo.Success) return;

            hitParticles.Play();
            _spriteRenderer.sprite = building.Settings.GetSprite(building.Health);

            // The punch offset is direction times force. For example, direction (1,0) with force
            // 0.375 shakes 0.375 units along x for 0.2 s with 5 vibrations, then returns to the
            // start position.
            transform.DOPunchPosition(attackInfo.HitDirection * force, duration, vibrato, elasticity, false);
        }
    }
}
