/*
 * Asset of per-entity tuning values (health, invulnerability time, movement, gravity, mass, slope
 * handling, ground layer and audio events), all exposed through read-only properties. Odin's Unit
 * attribute labels the units of some fields in the inspector.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;
namespace Melretec.EKP
{

    public abstract class BaseEntitySettings : ScriptableObject
    {
        /// <summary>
        /// Min(1) keeps the inspector value at least one.
        /// </summary>
        [SerializeField, Min(1)] private int maxHealth;
        [SerializeField, Unit(Units.Second)] private float invulnerabilityTime;
        [SerializeField] private float acceleration;
        [SerializeField] private float deceleration;
        [SerializeField] private float maxSpeed;
        [SerializeField] private float maxFallSpeed;

        [SerializeField] private float gravityScale;
        [SerializeField] private float mass;
        [Tooltip("The small vertical offset applied to the player when stainding on slopes to stop him from sliding.")]
        [SerializeField, Unit(Units.Meter)] private float onSlopeOffset;
        [Tooltip("The diference between the back ground position and the standing position of the player requiered to apply the offset and stop him from sliding down.")]
        [SerializeField, Unit(Units.Meter)] private float onSlopeThreshold;
        [Tooltip("The lenght of the ray needed to detect slopes.")]
        [SerializeField] private float slopeRaycastLenght;
        [SerializeField] private LayerMask groundLayer;
        [SerializeField] private AudioBaseEvents entityAudioEvents;
        public int MaxHealth => maxHealth;
        public float InvulnerabilityTime => invulnerabilityTime;
        public float Acceleration => acceleration;
        public float Deceleration => deceleration;
        public float MaxSpeed => maxSpeed;
        public float MaxFallSpeed => maxFallSpeed;
        
        public float GravityScale => gravityScale;
        public float Mass => mass;
        public float OnSlopeOffset => onSlopeOffset;
        public float OnSlopeThreshold => onSlopeThreshold;
        /// <summary>
        /// Exposes slopeRaycastLenght under the name SlopeRaycastLeght.
        /// </summary>
        public float SlopeRaycastLeght => slopeRaycastLenght;
        public LayerMask GroundLayer => groundLayer;
        public AudioBaseEvents EntityAudioEvents => entityAudioEvents;
    }
}
