/*
 * Tracks the mecha's ground, ceiling and wall contact with raycasts and drives its horizontal
 * velocity from input. CheckGround, CheckCeiling and CheckWall read their tuning from NewSettings
 * and update the timers and flags behind Grounded and IsTouchingWall. The coyote, grace and wall
 * coyote timers count down both in Update and in the checks, and are refilled only on contact.
 * Every UpdateSpeed overload ends in one method that ramps a speed magnitude and applies it along
 * HorizontalDirection.
 */
using UnityEngine;

namespace Melretec.EKP;

public sealed class MechaPhysics : BaseEntityPhysics
{
	[SerializeField]
	private string fallTimeAudioParameter;

	private MechaInput _input;

	[SerializeField]
	private MechaSettings newSettings;

	public string FallTimeAudioParameter => fallTimeAudioParameter;

	public MechaSettings NewSettings => newSettings;

	/// <summary>
	/// Stays true for CoyoteTime after the last grounded step, because CheckGround refills the
	/// timer only while the grace timer is positive.
	/// </summary>
	public override bool Grounded => CoyoteTimer > 0f;

	public float LastDashTime { get; set; }

	/// <summary>
	/// The comparison is strict: with a 0.5 cooldown and a dash at time 3.0, dashing is allowed
	/// only after 3.5.
	/// </summary>
	public bool CanDash => NewSettings.DashCooldownTime < Time.time - LastDashTime;

	public float LastMeleeTime { get; set; }

	public float FallTime { get; set; }

	public bool Turbo { get; set; }

	public float CoyoteTimer { get; set; }

	public float GroundedGraceTimer { get; set; }

	public float WallCoyoteTimer { get; private set; }

	public float WallTouchingDirection { get; private set; }

	public float WallAngle { get; private set; }

	public bool IsTouchingWallUp { get; set; }

	public bool IsTouchingWallDown { get; set; }

	public bool IsTouchingWall
	{
		get
		{
			// Needs either wall ray to hit and the surface normal to be at least MinWallAngle
			// degrees from straight up; a vertical wall measures 90.
			if (!IsTouchingWallUp && !IsTouchingWallDown)
			{
				return false;
			}
			return WallAngle >= NewSettings.MinWallAngle;
		}
	}

	public bool IsTouchingWallFull
	{
		get
		{
			// True only when both the upper and the lower ray hit.
			if (IsTouchingWallDown)
			{
				return IsTouchingWallUp;
			}
			return false;
		}
	}

	protected override void Start()
	{
		base.Start();
	}

	public void CheckGround()
	{
		Vector2 position = rigidbody.position;
		// Rays start GroundRaycastDistance above the body. The centre ray (1.5x) reaches half that
		// distance below the body, and the side rays (1.2x) reach a fifth below it.
		Vector2 rayOrigin = position + Vector2.up * NewSettings.GroundRaycastDistance;
		float averageGroundPosition = 0f;
		short hitCount = 0;
		void GroundRaycast(Vector2 origin, float distance)
		{
			RaycastHit2D hit = Physics2D.Raycast(origin, Vector2.down, distance, NewSettings.GroundLayer);
			if (hit)
			{
				Debug.DrawRay(origin, Vector3.down * hit.distance, Color.green);
				hitCount++;
				averageGroundPosition += hit.point.y;
			}
			else
			{
				Debug.DrawRay(origin, Vector3.down * distance, Color.red);
			}
		}
		GroundRaycast(rayOrigin, NewSettings.GroundRaycastDistance * 1.5f);
		GroundRaycast(rayOrigin + Vector2.right * NewSettings.GroundHorizontalOffset, NewSettings.GroundRaycastDistance * 1.2f);
		GroundRaycast(rayOrigin + Vector2.left * NewSettings.GroundHorizontalOffset, NewSettings.GroundRaycastDistance * 1.2f);
		CoyoteTimer -= Time.fixedDeltaTime;
		GroundedGraceTimer -= Time.fixedDeltaTime;
		// Any hit snaps the body to the mean hit height and turns gravity off; hits at y 2.0 and
		// 2.2 put the body at 2.1.
		if (hitCount > 0)
		{
			GroundedGraceTimer = NewSettings.GroundedGraceTime;
			rigidbody.gravityScale = 0f;
			ResetVerticalVelocity();
			position.y = averageGroundPosition / hitCount;
			rigidbody.position = position;
		}
		// Gravity returns only after GroundedGraceTime passes with no hits; until then the coyote
		// timer is kept full.
		if (GroundedGraceTimer <= 0f)
		{
			rigidbody.gravityScale = NewSettings.GravityScale;
		}
		else
		{
			CoyoteTimer = NewSettings.CoyoteTime;
		}
	}

	/// <summary>
	/// Casts rays upward from behind, ahead of and beside the top of the body; a hit ends the
	/// rise.
	/// </summary>
	public void CheckCeiling()
	{
		Vector2 origin = rigidbody.position + Vector2.up * NewSettings.CeilingOriginVerticalOffset;
		bool CeilingRaycast(float horizontalOffset) =>
			SimpleRaycast(out _, origin + Vector2.right * (horizontalOffset * HorizontalDirection), Vector2.up, NewSettings.CeilingRaycastDistance, NewSettings.CeilingLayer);
		// The non-short-circuit | casts and draws all three rays on every call. The offsets are
		// multiplied by HorizontalDirection, so back and forward flip with facing.
		bool hit = CeilingRaycast(-NewSettings.CeilingOriginBackwardOffset) | CeilingRaycast(NewSettings.CeilingOriginForwardOffset) | CeilingRaycast(NewSettings.CeilingHorizontalOffset);
		// Only upward motion is cancelled; falling while a ray hits is left alone.
		if (hit && CurrentVelocity.y > 0f)
		{
			ResetVerticalVelocity();
		}
	}

	public void CheckWall()
	{
		Vector2 position = rigidbody.position;
		Vector2 normalAverage = Vector2.zero;
		float upperWallDistance = NewSettings.WallRaycastDistance;
		float lowerWallDistance = upperWallDistance;
		IsTouchingWallUp = FindWall(position + Vector2.up * NewSettings.WallUpperOriginOffset, ref upperWallDistance, ref normalAverage);
		IsTouchingWallDown = FindWall(position + Vector2.up * NewSettings.WallLowerOriginOffset, ref lowerWallDistance, ref normalAverage);
		WallCoyoteTimer -= Time.fixedDeltaTime;
		WallTouchingDirection = HorizontalDirection;
		// FindWall has summed the hit normals, so a single hit leaves that one normal, and the sum
		// is halved only when both rays hit. The wall coyote timer is refilled only on a two-ray
		// contact.
		if (IsTouchingWallUp || IsTouchingWallDown)
		{
			if (IsTouchingWallUp && IsTouchingWallDown)
			{
				WallCoyoteTimer = NewSettings.CoyoteTime;
				normalAverage /= 2f;
			}
			WallAngle = Vector2.Angle(Vector2.up, normalAverage);
		}
		else
		{
			WallAngle = 0f;
		}
	}

	public bool IsWalkingTowardsWall(float inputDirection)
	{
		// Mathf.Sign returns 1 for 0, so zero input counts as pointing right.
		if (Mathf.Approximately(Mathf.Sign(inputDirection), Mathf.Sign(HorizontalDirection)))
		{
			return IsTouchingWall;
		}
		return false;
	}

	public void UpdateSpeed(Vector2 velocity, float maxSpeed, bool stop = false)
	{
		UpdateSpeed(velocity, maxSpeed, NewSettings.Acceleration, NewSettings.Deceleration, stop);
	}

	public void UpdateSpeed(Vector2 velocity, float maxSpeed, float acceleration, float deceleration, bool stop = false)
	{
		// Speed is a non-negative magnitude. It grows by acceleration per second while horizontal
		// input is held and stop is false, otherwise it shrinks, then it is clamped to [0,
		// maxSpeed]. With acceleration 20 and a 0.02 s step it rises 0.4 per step. The y of the
		// given velocity is kept.
		if (_input.Direction.x != 0f && !stop)
		{
			Speed += acceleration * Time.deltaTime;
		}
		else
		{
			Speed -= deceleration * Time.deltaTime;
		}
		Speed = Mathf.Clamp(Speed, 0f, maxSpeed);
		velocity.x = Speed * HorizontalDirection;
		rigidbody.velocity = velocity;
	}

	public void UpdateSpeed(Vector2 velocity, bool stop = false)
	{
		UpdateSpeed(velocity, NewSettings.MaxSpeed, stop);
	}

	public void UpdateSpeedWithAiming(Vector2 velocity)
	{
		UpdateSpeed(velocity, NewSettings.MaxSpeed * NewSettings.AimHorizontalAirSpeedPercentage);
	}

	public void UpdateSpeedWithTurbo(Vector2 velocity)
	{
		UpdateSpeed(velocity, NewSettings.TurboSpeed);
	}

	public void UpdateHorizontalDirection()
	{
		// Facing changes only on nonzero input, so it persists at rest; the old value is saved to
		// PreviousHorizontalDirection first.
		if (_input.Direction.x != 0f)
		{
			PreviousHorizontalDirection = HorizontalDirection;
			HorizontalDirection = Mathf.Sign(_input.Direction.x);
		}
	}

	public void ResetFallTime()
	{
		// Sends the accumulated fall time to the global audio parameter before zeroing it.
		AudioParameters.SetGlobalParameter(fallTimeAudioParameter, FallTime);
		FallTime = 0f;
	}

	protected override void Awake()
	{
		base.Awake();
		// Requires the controller to be a MechaController; any other type makes the cast null and
		// reading Input throws.
		_input = (controller as MechaController).Input;
	}

	protected override void Update()
	{
		base.Update();
		// Fall time grows while moving down and resets as soon as vertical velocity is zero or
		// positive.
		FallTime = ((CurrentVelocity.y < 0f) ? (FallTime + Time.deltaTime) : 0f);
		CoyoteTimer -= Time.deltaTime;
		GroundedGraceTimer -= Time.deltaTime;
		WallCoyoteTimer -= Time.deltaTime;
	}

	/// <summary>
	/// Returns the hit and also writes it to hit; the debug ray is green on a hit and red
	/// otherwise.
	/// </summary>
	internal static RaycastHit2D SimpleRaycast(out RaycastHit2D hit, Vector2 origin, Vector2 direction, float distance, LayerMask layer)
	{
		hit = Physics2D.Raycast(origin, direction, distance, layer);
		Debug.DrawRay(origin, direction * distance, hit ? Color.green : Color.red);
		return hit;
	}

	/// <summary>
	/// Casts along the facing direction. On a hit it adds the normal to normalAverage and stores
	/// the hit distance; on a miss it stores the full ray length.
	/// </summary>
	private bool FindWall(Vector2 origin, ref float wallDistance, ref Vector2 normalAverage)
	{
		RaycastHit2D hit = Physics2D.Raycast(origin, Vector2.right * HorizontalDirection, NewSettings.WallRaycastDistance, NewSettings.WallLayer);
		if (hit)
		{
			Debug.DrawRay(origin, Vector3.right * (HorizontalDirection * hit.distance), Color.green);
			wallDistance = hit.distance;
			normalAverage += hit.normal;
			return true;
		}
		Debug.DrawRay(origin, Vector3.right * (HorizontalDirection * NewSettings.WallRaycastDistance), Color.red);
		normalAverage += Vector2.zero;
		wallDistance = NewSettings.WallRaycastDistance;
		return false;
	}
}
