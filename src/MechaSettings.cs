/*
 * Holds the mecha's inspector-tuned values and exposes them through read-only properties.
 * MechaPhysics reads the ground, ceiling, wall, speed, gravity, coyote and dash cooldown values
 * from here. MaxFallSpeed and AimMaxFallSpeed are forced negative, and AimFallSpeed is derived
 * from MaxFallSpeed. health and shield are public fields, so other code can change the values that
 * Health and Shield return.
 */
using UnityEngine;

namespace Melretec.EKP;

public class MechaSettings : MonoBehaviour
{
	[SerializeField]
	public int health;

	[SerializeField]
	private float invulnerabilityDuration;

	[SerializeField]
	public int shield;

	[SerializeField]
	private LayerMask groundLayer;

	/// <summary>
	/// Seconds, used both for ground coyote time and for refilling the wall coyote timer in
	/// MechaPhysics.
	/// </summary>
	[SerializeField]
	private float coyoteTime;

	/// <summary>
	/// Sideways distance of the two outer ground rays from the centre ray.
	/// </summary>
	[SerializeField]
	private float groundHorizontalOffset;

	/// <summary>
	/// Raises the ground ray origin above the body and also scales the ray lengths: 1.5x for the
	/// centre ray, 1.2x for the sides.
	/// </summary>
	[SerializeField]
	private float groundRaycastDistance;

	/// <summary>
	/// Seconds that gravity stays off after the last ground hit.
	/// </summary>
	[SerializeField]
	private float groundedGraceTime;

	[SerializeField]
	private LayerMask ceilingLayer;

	/// <summary>
	/// CheckCeiling negates this, so a positive value puts the ray behind the body relative to
	/// facing.
	/// </summary>
	[SerializeField]
	private float ceilingOriginBackwardOffset;

	[SerializeField]
	private float ceilingOriginForwardOffset;

	/// <summary>
	/// Height above the body at which the ceiling rays start.
	/// </summary>
	[SerializeField]
	private float ceilingOriginVerticalOffset;

	[SerializeField]
	private float ceilingRaycastDistance;

	[SerializeField]
	private float ceilingHorizontalOffset;

	/// <summary>
	/// Speed gained per second while horizontal input is held, in the default UpdateSpeed overload.
	/// </summary>
	[SerializeField]
	private float acceleration;

	/// <summary>
	/// Speed lost per second when input is released or stop is passed.
	/// </summary>
	[SerializeField]
	private float deceleration;

	[SerializeField]
	[Range(0f, 1f)]
	private float decelerationMultiplier;

	/// <summary>
	/// Cap for walking speed, and the base that the aiming percentage scales.
	/// </summary>
	[SerializeField]
	private float maxSpeed;

	/// <summary>
	/// Used instead of MaxSpeed as the cap in UpdateSpeedWithTurbo.
	/// </summary>
	[SerializeField]
	private float turboSpeed;

	[SerializeField]
	private float landTimeToReadInput;

	[SerializeField]
	private float landTimeToWalk;

	[SerializeField]
	private float walkTimeToBrake;

	[SerializeField]
	private float walkTimeToShoot;

	[SerializeField]
	private int dashDamageAmount;

	[SerializeField]
	private int weakMeleeDamageAmount;

	[SerializeField]
	private int strongMeleeDamageAmount;

	[SerializeField]
	private float meleeMaxFallSpeed;

	[SerializeField]
	private ushort meleeMaxComboCount;

	[SerializeField]
	private float meleeTimeToCheckDirection;

	[SerializeField]
	private float meleeInterruptionTime;

	[SerializeField]
	private float meleeAttractionDuration;

	[SerializeField]
	private float meleeCooldownTime;

	[SerializeField]
	private float ultimateAnticipationTimeToAllowDirection;

	[SerializeField]
	private float guardKnockBackDecelerationDuration;

	[SerializeField]
	private float guardKnockBackForce;

	[SerializeField]
	private float jumpMinVerticalVelocity;

	[SerializeField]
	private float jumpTimeToAirJump;

	[SerializeField]
	private float jumpTimeToCheckGroundAndWall;

	[SerializeField]
	private float jumpTimeToMelee;

	[SerializeField]
	private float takeDamageVerticalSpeedMultiplier;

	[SerializeField]
	private float walkBrakeThresholdTime;

	/// <summary>
	/// Gravity scale restored once the grounded grace time runs out.
	/// </summary>
	[SerializeField]
	private float gravityScale;

	[SerializeField]
	private float jumpHeight;

	[SerializeField]
	private float maxFallSpeed;

	[SerializeField]
	private float aimMaxFallSpeed;

	[SerializeField]
	[Range(0f, 1f)]
	private float aimFallSpeedPercentage;

	/// <summary>
	/// Multiplies MaxSpeed to give the aiming cap. Unlike the fall percentage it has no Range
	/// limit, so 1.2 would allow 20% above MaxSpeed.
	/// </summary>
	[SerializeField]
	private float aimHorizontalAirSpeedPercentage;

	/// <summary>
	/// Defaults to a single jump; ushort keeps it non-negative.
	/// </summary>
	[SerializeField]
	private ushort maxJumps = 1;

	[SerializeField]
	private float dodgeCooldownTime;

	[SerializeField]
	private float dodgeDisplacement;

	[SerializeField]
	private float dodgeTimeToCheckDirection;

	[SerializeField]
	private float dashTime;

	[SerializeField]
	private float dashMinTime;

	[SerializeField]
	private float dashDisplacement;

	[SerializeField]
	private float dashViewAngle;

	[SerializeField]
	private LayerMask dashObstacleLayer;

	[SerializeField]
	private LayerMask dashTargetLayer;

	/// <summary>
	/// Seconds after LastDashTime that must pass before CanDash turns true.
	/// </summary>
	[SerializeField]
	private float dashCooldownTime;

	[SerializeField]
	private float dashBounceHeight;

	[SerializeField]
	private float dashBounceDisplacement;

	[SerializeField]
	private float dashBounceMinTime;

	/// <summary>
	/// Layers that the upper and lower wall rays can hit.
	/// </summary>
	[SerializeField]
	private LayerMask wallLayer;

	[SerializeField]
	private float wallClimbSpeed;

	[SerializeField]
	private float wallSlideSpeed;

	[SerializeField]
	private float wallClimbMinTime;

	[SerializeField]
	private float wallJumpMinDisplacement;

	/// <summary>
	/// Length of each wall ray; on a miss FindWall reports this as the distance.
	/// </summary>
	[SerializeField]
	private float wallRaycastDistance;

	/// <summary>
	/// Height above the body of the upper wall ray; both the upper and the lower ray must hit for a
	/// full wall contact.
	/// </summary>
	[SerializeField]
	private float wallUpperOriginOffset;

	[SerializeField]
	private float wallLowerOriginOffset;

	/// <summary>
	/// Degrees between up and the wall normal that IsTouchingWall requires; 90 is a vertical wall,
	/// 0 a floor.
	/// </summary>
	[SerializeField]
	private float minWallAngle;

	[SerializeField]
	private float wallJumpTimeToCheckWall;

	[SerializeField]
	private float wallJumpTimeToJump;

	[SerializeField]
	private float wallJumpTimeToMelee;

	public int Health => health;

	public float InvulnerabilityDuration => invulnerabilityDuration;

	public int Shield => shield;

	public LayerMask GroundLayer => groundLayer;

	public float CoyoteTime => coyoteTime;

	public float GroundHorizontalOffset => groundHorizontalOffset;

	public float GroundRaycastDistance => groundRaycastDistance;

	public float GroundedGraceTime => groundedGraceTime;

	public LayerMask CeilingLayer => ceilingLayer;

	public float CeilingOriginBackwardOffset => ceilingOriginBackwardOffset;

	public float CeilingOriginForwardOffset => ceilingOriginForwardOffset;

	public float CeilingOriginVerticalOffset => ceilingOriginVerticalOffset;

	public float CeilingRaycastDistance => ceilingRaycastDistance;

	public float CeilingHorizontalOffset => ceilingHorizontalOffset;

	public float Acceleration => acceleration;

	public float Deceleration => deceleration;

	public float DecelerationMultiplier => decelerationMultiplier;

	public float MaxSpeed => maxSpeed;

	public float TurboSpeed => turboSpeed;

	public float LandTimeToReadInput => landTimeToReadInput;

	public float LandTimeToWalk => landTimeToWalk;

	public float WalkTimeToBrake => walkTimeToBrake;

	public float WalkTimeToShoot => walkTimeToShoot;

	public int DashDamageAmount => dashDamageAmount;

	public int WeakMeleeDamageAmount => weakMeleeDamageAmount;

	public int StrongMeleeDamageAmount => strongMeleeDamageAmount;

	public float MeleeMaxFallSpeed => meleeMaxFallSpeed;

	public ushort MeleeMaxComboCount => meleeMaxComboCount;

	public float MeleeTimeToCheckDirection => meleeTimeToCheckDirection;

	public float MeleeInterruptionTime => meleeInterruptionTime;

	public float MeleeAttractionDuration => meleeAttractionDuration;

	public float MeleeCooldownTime => meleeCooldownTime;

	public float UltimateAnticipationTimeToAllowDirection => ultimateAnticipationTimeToAllowDirection;

	public float GuardKnockBackDecelerationDuration => guardKnockBackDecelerationDuration;

	public float GuardKnockBackForce => guardKnockBackForce;

	public float JumpMinVerticalVelocity => jumpMinVerticalVelocity;

	public float JumpTimeToAirJump => jumpTimeToAirJump;

	public float JumpTimeToCheckGroundAndWall => jumpTimeToCheckGroundAndWall;

	public float JumpTimeToMelee => jumpTimeToMelee;

	public float TakeDamageVerticalSpeedMultiplier => takeDamageVerticalSpeedMultiplier;

	public float WalkBrakeThresholdTime => walkBrakeThresholdTime;

	public float GravityScale => gravityScale;

	public float JumpHeight => jumpHeight;

	/// <summary>
	/// The sign entered is ignored: 12 and -12 both give -12.
	/// </summary>
	public float MaxFallSpeed => -Mathf.Abs(maxFallSpeed);

	public float AimMaxFallSpeed => -Mathf.Abs(aimMaxFallSpeed);

	/// <summary>
	/// With MaxFallSpeed -12 and a percentage of 0.5, this gives -6.
	/// </summary>
	public float AimFallSpeed => MaxFallSpeed * aimFallSpeedPercentage;

	public float AimHorizontalAirSpeedPercentage => aimHorizontalAirSpeedPercentage;

	public ushort MaxJumps => maxJumps;

	public float DodgeCooldownTime => dodgeCooldownTime;

	public float DodgeDisplacement => dodgeDisplacement;

	public float DodgeTimeToCheckDirection => dodgeTimeToCheckDirection;

	public float DashTime => dashTime;

	public float DashMinTime => dashMinTime;

	public float DashDisplacement => dashDisplacement;

	public float DashViewAngle => dashViewAngle;

	public LayerMask DashObstacleLayer => dashObstacleLayer;

	public LayerMask DashTargetLayer => dashTargetLayer;

	public float DashCooldownTime => dashCooldownTime;

	public float DashBounceHeight => dashBounceHeight;

	public float DashBounceDisplacement => dashBounceDisplacement;

	public float DashBounceMinTime => dashBounceMinTime;

	public LayerMask WallLayer => wallLayer;

	public float WallClimbSpeed => wallClimbSpeed;

	public float WallSlideSpeed => wallSlideSpeed;

	public float WallClimbMinTime => wallClimbMinTime;

	public float WallJumpMinDisplacement => wallJumpMinDisplacement;

	public float WallRaycastDistance => wallRaycastDistance;

	public float WallUpperOriginOffset => wallUpperOriginOffset;

	public float WallLowerOriginOffset => wallLowerOriginOffset;

	public float MinWallAngle => minWallAngle;

	public float WallJumpTimeToCheckWall => wallJumpTimeToCheckWall;

	public float WallJumpTimeToJump => wallJumpTimeToJump;

	public float WallJumpTimeToMelee => wallJumpTimeToMelee;
}
