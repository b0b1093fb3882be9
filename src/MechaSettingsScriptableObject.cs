/*
 * Holds the mecha's tuning values as a Unity asset. Inspector-edited private fields are paired
 * with read-only getters, so states and components read the numbers without changing them. Most
 * getters return their field unchanged. The fall-speed getters derive values: `MaxFallSpeed`
 * forces the inherited value to be negative, and `AimFallSpeed` scales that by a 0 to 1
 * percentage.
 */
using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// The attribute adds an entry under Entities/Mecha/Settings to the Create menu, and new assets
    /// are named MechaSettings by default.
    /// </summary>
    [CreateAssetMenu(fileName = "MechaSettings", menuName = "Entities/Mecha/Settings")]
    public sealed class MechaSettingsScriptableObject : BaseEntitySettings
    {
        /// <summary>
        /// The 0 to 1 range only limits the inspector slider. A script that writes the field
        /// directly is not held to it.
        /// </summary>
        [SerializeField]
        [Range(0f, 1f)]
        private float decelerationMultiplier;
        [SerializeField]
        private float jumpHeight;
        /// <summary>
        /// The type is `ushort`, so the jump limit can't be negative and tops out at 65535.
        /// </summary>
        [SerializeField]
        private ushort maxJumps;
        [SerializeField]
        private float turboSpeed;
        /// <summary>
        /// `AimFallSpeed` multiplies this by the negative `MaxFallSpeed`, so 0 stops the fall
        /// entirely while aiming and 1 keeps the full fall speed.
        /// </summary>
        [Tooltip("The percentage of the max speed that the Mecha will fall when aiming.")]
        [SerializeField]
        [Range(0f, 1f)]
        private float aimFallSpeedPercentage;
        /// <summary>
        /// Unlike the aim fall percentage, this one has no range attribute. The getter passes it
        /// through unscaled, and callers apply it themselves.
        /// </summary>
        [SerializeField]
        private float aimHorizontalAirSpeedPercentage;
        [SerializeField]
        private MechaClips clips;
        [SerializeField]
        private float dashBounceDisplacement;
        [SerializeField]
        private float dashBounceHeight;
        [SerializeField]
        private float dashBounceMinTime;
        [SerializeField]
        private float dashCooldownTime;
        [SerializeField]
        private float dashDisplacement;
        [SerializeField]
        private float dashMinTime;
        [SerializeField]
        private float dashTime;
        [SerializeField]
        private float dashViewAngle;
        [SerializeField]
        private int dashDamageAmount;
        /// <summary>
        /// The dash uses two separate masks: this one for what blocks it, and the target mask for
        /// what it can hit. Each can be set independently in the inspector.
        /// </summary>
        [SerializeField]
        private LayerMask dashObstacleLayer;
        [SerializeField]
        private LayerMask dashTargetLayer;
        [SerializeField]
        private float guardKnockBackDeceleration;
        [SerializeField]
        private float guardKnockBackForce;
        [SerializeField]
        private float dodgeCooldownTime;
        [SerializeField]
        private float dodgeDisplacement;
        [SerializeField]
        private float dodgeTimeToCheckDirection;
        [SerializeField]
        private float jumpMinVerticalVelocity;
        [SerializeField]
        private float jumpTimeToAirJump;
        [SerializeField]
        private float jumpTimeToCheckGroundAndWall;
        [SerializeField]
        private float jumpTimeToMelee;
        [SerializeField]
        private float landTimeToReadInput;
        [SerializeField]
        private float landTimeToWalk;
        [SerializeField]
        private float meleeAttractionForceMultiplier;
        [SerializeField]
        private float meleeCooldownTime;
        [SerializeField]
        private float meleeMaxFallSpeed;
        [SerializeField]
        private float meleeTimeToCheckDirection;
        [SerializeField]
        private int meleeDamageAmount;
        /// <summary>
        /// The type is `ushort`, which keeps the combo limit non-negative.
        /// </summary>
        [SerializeField]
        private ushort meleeMaxComboCount;
        [SerializeField]
        private float takeDamageVerticalSpeedMultiplier;
        [SerializeField]
        private float ultimateAnticipationTimeToAllowDirection;
        [SerializeField]
        private float walkTimeToBrake;
        [SerializeField]
        private float walkTimeToShoot;
        [SerializeField]
        private float wallClimbMinTime;
        [SerializeField]
        private float wallJumpTimeToCheckWall;
        [SerializeField]
        private float wallJumpTimeToJump;
        [SerializeField]
        private float wallJumpTimeToMelee;

        /// <summary>
        /// The ground, ceiling and wall values below are probe settings. They are exposed through
        /// getters for the physics code, alongside the grace timers.
        /// </summary>
        [SerializeField]
        private float coyoteTime;
        [SerializeField]
        private float groundHorizontalOffset;
        [SerializeField]
        private float groundRaycastDistance;
        [SerializeField]
        private float groundedGraceTime;
        /// <summary>
        /// `default` leaves the mask without any layer until one is picked in the inspector. The
        /// same holds for the wall mask below.
        /// </summary>
        [SerializeField]
        private LayerMask ceilingLayer = default;
        [SerializeField]
        private float ceilingOriginBackwardOffset;
        [SerializeField]
        private float ceilingOriginForwardOffset;
        [SerializeField]
        private float ceilingOriginVerticalOffset;
        [SerializeField]
        private float ceilingRaycastDistance;
        [SerializeField]
        private float ceilingHorizontalOffset;
        [SerializeField]
        private LayerMask wallLayer = default;
        [SerializeField]
        private float wallClimbSpeed;
        [SerializeField]
        private float wallSlideMaxSpeed;
        [SerializeField]
        private float wallJumpMinDisplacement;
        [SerializeField]
        private float minWallAngle;
        [SerializeField]
        private float wallRaycastDistance;
        [SerializeField]
        private float wallUpperOriginOffset;
        [SerializeField]
        private float wallLowerOriginOffset;
        
        /// <summary>
        /// Whatever sign the inherited value has, this returns its negative magnitude. For example,
        /// 12 or -12 both give -12, so downward speed is always non-positive here. It is declared
        /// without `override`, so only references typed as this class see it; code holding the base
        /// settings type reads the unaltered base value.
        /// </summary>
        public float MaxFallSpeed => -Mathf.Abs(base.MaxFallSpeed);
        /// <summary>
        /// This scales the already negative `MaxFallSpeed`. For example, -12 × 0.25 gives -3, a
        /// slower downward cap while aiming.
        /// </summary>
        public float AimFallSpeed => MaxFallSpeed * aimFallSpeedPercentage;
        public float AimHorizontalAirSpeedPercentage => aimHorizontalAirSpeedPercentage;
        public float DecelerationMultiplier => decelerationMultiplier;
        public float JumpHeight => jumpHeight;
        public float TurboSpeed => turboSpeed;
        
        public ushort MaxJumps => maxJumps;
        
        /// <summary>
        /// The clips object is returned as a reference. Callers get the asset's own `MechaClips`,
        /// not a copy made here.
        /// </summary>
        public MechaClips Clips => clips;
        public float DashBounceDisplacement => dashBounceDisplacement;
        public float DashBounceHeight => dashBounceHeight;
        public float DashBounceMinTime => dashBounceMinTime;
        public float DashCooldownTime => dashCooldownTime;
        public float DashDisplacement => dashDisplacement;
        public float DashMinTime => dashMinTime;
        public float DashTime => dashTime;
        public float DashViewAngle => dashViewAngle;
        public int DashDamageAmount => dashDamageAmount;
        public LayerMask DashObstacleLayer => dashObstacleLayer;
        public LayerMask DashTargetLayer => dashTargetLayer;
        public float GuardKnockBackDeceleration => guardKnockBackDeceleration;
        public float GuardKnockBackForce => guardKnockBackForce;
        public float DodgeCooldownTime => dodgeCooldownTime;
        public float DodgeDisplacement => dodgeDisplacement;
        public float DodgeTimeToCheckDirection => dodgeTimeToCheckDirection;
        public float JumpMinVerticalVelocity => jumpMinVerticalVelocity;
        public float JumpTimeToAirJump => jumpTimeToAirJump;
        public float JumpTimeToCheckGroundAndWall => jumpTimeToCheckGroundAndWall;
        public float JumpTimeToMelee => jumpTimeToMelee;
        public float LandTimeToReadInput => landTimeToReadInput;
        public float LandTimeToWalk => landTimeToWalk;
        public float MeleeAttractionForceMultiplier => meleeAttractionForceMultiplier;
        public float MeleeCooldownTime => meleeCooldownTime;
        public float MeleeMaxFallSpeed => meleeMaxFallSpeed;
        public float MeleeTimeToCheckDirection => meleeTimeToCheckDirection;
        public int MeleeDamageAmount => meleeDamageAmount;
        public ushort MeleeMaxComboCount => meleeMaxComboCount;
        public float TakeDamageVerticalSpeedMultiplier => takeDamageVerticalSpeedMultiplier;
        public float UltimateAnticipationTimeToAllowDirection => ultimateAnticipationTimeToAllowDirection;
        public float WalkTimeToBrake => walkTimeToBrake;
        public float WalkTimeToShoot => walkTimeToShoot;
        public float WallClimbMinTime => wallClimbMinTime;
        public float WallJumpTimeToCheckWall => wallJumpTimeToCheckWall;
        public float WallJumpTimeToJump => wallJumpTimeToJump;
        public float WallJumpTimeToMelee => wallJumpTimeToMelee;
        /// <summary>
        /// The grace timers (coyote and grounded) are plain pass-throughs. Any counting down of
        /// these durations happens in the code that reads them.
        /// </summary>
        public float CoyoteTime => coyoteTime;

        public float GroundHorizontalOffset => groundHorizontalOffset;
        public float GroundRaycastDistance => groundRaycastDistance;

        public float GroundedGraceTime => groundedGraceTime;
        public LayerMask CeilingLayer => ceilingLayer;
        public float CeilingHorizontalOffset => ceilingHorizontalOffset;
        public float CeilingOriginBackwardOffset => ceilingOriginBackwardOffset;
        public float CeilingOriginForwardOffset => ceilingOriginForwardOffset;
        public float CeilingOriginVerticalOffset => ceilingOriginVerticalOffset;
        public float CeilingRaycastDistance => ceilingRaycastDistance;
        public LayerMask WallLayer => wallLayer;
        public float MinWallAngle => minWallAngle;
        public float WallClimbSpeed => wallClimbSpeed;
        public float WallSlideMaxSpeed => wallSlideMaxSpeed;
        public float WallUpperOriginOffset => wallUpperOriginOffset;
        public float WallLowerOriginOffset => wallLowerOriginOffset;
    }
}
