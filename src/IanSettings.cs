/*
 * Holds the player's tuning values as a ScriptableObject asset: jump, coyote time, ground and wall
 * raycasts, platform drops, interaction, animation thresholds and stairs movement. Every field is
 * private and serialized, exposed only through read-only properties, so values change only by
 * editing the asset. IanPhysics reads them on every cast and speed update, and IanVisual reads
 * AnimationClips to pick clips.
 */
namespace Melretec.EKP {
    using UnityEngine;
    using Sirenix.OdinInspector;

    /// <summary>
    /// Lets the asset be created from the Unity asset menu under Entities/Ian/Settings.
    /// </summary>
    [CreateAssetMenu(fileName = "IanSettings", menuName = "Entities/Ian/Settings")]
    public sealed class IanSettings : BaseEntitySettings {
        [Tooltip("The height in meters the player can jump."), SerializeField, Unit(Units.Meter)] private float jumpHeight;
        [Tooltip("Time the player can stop touching the ground and will still be able to jump."), SerializeField, Unit(Units.Second)] private float coyoteTime;
        /// <summary>
        /// Used by the center ground ray in snapping, by FallThroughPlatform and by MoveDownStairs.
        /// </summary>
        [Tooltip("The distance from where the raycast will be fired."), SerializeField] private float centerGroundRaycastDistance;
        /// <summary>
        /// Length of the two side ground rays used in snapping.
        /// </summary>
        [Tooltip("The distance from where the raycast will be fired."), SerializeField] private float sidesGroundRaycastDistance;
        /// <summary>
        /// Places the side ground rays left and right of the center and is also passed to
        /// CalculateSlopeDirection for slopes and visual tilt.
        /// </summary>
        [Tooltip("The horizontal offset needed from the center to check the limits of the player."), SerializeField] private float groundRaycastHorizontalOffset;
        /// <summary>
        /// FallingThroughPlatform stays true for this many seconds after a drop, during which
        /// ground hits are ignored.
        /// </summary>
        [Tooltip("The time we should disable ground detection to allow the player to fall through platforms."), SerializeField] private float fallingThroughPlatformTime;
        /// <summary>
        /// Applied once as an impulse straight down when dropping through a platform.
        /// </summary>
        [Tooltip("The force applied to the player when jumping down a platform."), SerializeField] private float fallDownForce;
        [Tooltip("Determines what can be considered the slope top."), SerializeField] private LayerMask slopeTopMask;
        /// <summary>
        /// Only used to find the platform under the player, separately from the ground mask.
        /// </summary>
        [Tooltip("Determines what can be considered platforms."), SerializeField] private LayerMask platformLayer;
        [Tooltip("Determines the layer of the walls."), SerializeField] private LayerMask wallLayer;
        /// <summary>
        /// The wall ray is cast this far in the facing direction, 0.2 above the body.
        /// </summary>
        [Tooltip("The distance of the ray used to check if the player is walking towards a wall."), SerializeField] private float wallRaycastDistance;
        /// <summary>
        /// Compared in degrees with the angle between up and the hit normal; smaller angles are
        /// treated as walkable.
        /// </summary>
        [Tooltip("The minimum angle required for a slope to be considered a wall."), SerializeField] private float wallMinAngle;
        /// <summary>
        /// IanVisual crossfades with the hashes from this asset and stores the matching clip
        /// lengths.
        /// </summary>
        [Tooltip("The scriptableObject containing the Ian animation clips."), SerializeField] private IanAnimationClips animationClips;
        [Tooltip("The radius of interactions."), SerializeField] private float interactionRadius;
        [Tooltip("The layer used to check collisions with doors."), SerializeField] private LayerMask doorLayer;
        [Tooltip("The velocity threshold used to change from walking to turn around state."), SerializeField] private float turnAroundVelocityThreshold;
        [Tooltip("The velocity threshold used to change from walking to idle state."), SerializeField] private float idleVelocityThreshold;
        [Tooltip("The time that needs to pass to start checking ground and walls.\nNeeded to not get stuck to the ground when trying to jump, use the minimum required."), SerializeField] private float jumpTimeToCheckGroundAndWall;
        [Tooltip("The minimum jump height the player will jump if he taps the jump button."), SerializeField] private float minimumJumpHeight;
        // Stairs

        [Tooltip("The layer to check for stairs."), SerializeField] private LayerMask stairsLayer;
        [Tooltip("The vertical offset from when to cast the circle cast needed to check if ian is on stairs. "), SerializeField] private float stairsVerticalCheckOffset;
        /// <summary>
        /// The circle is centered this far above the player's position, so a radius below the
        /// offset keeps it from reaching under that point.
        /// </summary>
        [Tooltip("The radius of the circle cast used to check if ian is on stairs. (keep smaller than the offset)"), SerializeField] private float stairsCheckRadius;
        [Tooltip("The max speed the player can get when on stairs."), SerializeField] private float stairsMaxSpeed;
        /// <summary>
        /// Added each fixed step while any input is held on stairs, then the speed is clamped to
        /// the max passed in.
        /// </summary>
        [Tooltip("The acceleration used when standing on background stairs."), SerializeField] private float stairsAcceleration;
        /// <summary>
        /// Subtracted each fixed step without input or when stopping on stairs, down to zero.
        /// </summary>
        [Tooltip("The deceleration used when standing on background stairs."), SerializeField] private float stairsDeceleration;

        /// <summary>
        /// Read-only views of the serialized fields; no setters exist here.
        /// </summary>
        public float JumpHeight => jumpHeight;
        public float CoyoteTime => coyoteTime;
        public float CenterGroundRaycastDistance => centerGroundRaycastDistance;
        public float SidesGroundRaycastDistance => sidesGroundRaycastDistance;
        public float GroundRaycastHorizontalOffset => groundRaycastHorizontalOffset;
        public float FallingThroughPlatformTime => fallingThroughPlatformTime;
        public float FallDownForce => fallDownForce;
        public LayerMask SlopeTopMask => slopeTopMask;
        public LayerMask PlatformLayer => platformLayer;
        public LayerMask WallLayer => wallLayer;
        public float WallRaycastDistance => wallRaycastDistance;
        public float WallMinAngle => wallMinAngle;
        public IanAnimationClips AnimationClips => animationClips;
        public float InteractionRadius => interactionRadius;
        public LayerMask DoorLayer => doorLayer;
        public float TurnAroundVelocityThreshold => turnAroundVelocityThreshold;
        public float IdleVelocityThreshold => idleVelocityThreshold;
        public float JumpTimeToCheckGroundAndWall => jumpTimeToCheckGroundAndWall;
        public float MinimumJumpHeight => minimumJumpHeight;
        public LayerMask StairsLayer => stairsLayer;
        public float StairsVerticalCheckOffset => stairsVerticalCheckOffset;
        public float StairsCheckRadius => stairsCheckRadius;
        public float StairsMaxSpeed => stairsMaxSpeed;
        public float StairsAcceleration => stairsAcceleration;
        public float StairsDeceleration => stairsDeceleration;
    }
}
