/*
 * Moves the follower along an AIPath toward the controller's target and runs AIPath's movement
 * step itself in each FixedUpdate. Update caches the target, builds flag sets for the target and
 * the follower from overlap casts (grounded, in stairs, over stairs, under stairs), and refreshes
 * the steering direction. FixedUpdate pushes CanMove, CurrentSpeed and the settings ground mask
 * into AIPath. While the follower is grounded and off stairs, it also snaps the rigidbody to the
 * average height of three downward rays with gravity turned off. The public methods let callers
 * change speed, gravity, the friction material and the raycast ground mask, and drop through stair
 * tops.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using Pathfinding.RVO;
using ThirdParties;

namespace Melretec.EKP
{
    [RequireComponent(typeof(AIPath))]
    [RequireComponent(typeof(Rigidbody2D))]
    [RequireComponent(typeof(Collider2D))]
    public class FollowerPathfinder : MonoBehaviour, ISlopeTopInteractor, ITriggerInteractor
    {
        [SerializeField] private FollowerSettings settings;
        [SerializeField] private FollowerController controller;
        [SerializeField] private PhysicsMaterial2D GripMaterial;

        private AIPath _ai;
        private Rigidbody2D _rigidbody;
        private Collider2D _collider;

        private float _baseGravity;

        [SerializeField] private LayerMask groundMask;

        /// <summary>
        /// Written to _ai.maxSpeed every FixedUpdate and used by MoveInDirection. It changes only
        /// through UpdateSpeed.
        /// </summary>
        [field: SerializeField] public float CurrentSpeed { get; private set; }
        [field: SerializeField] public Vector2 Direction { get; private set; }
        /// <summary>
        /// Copied into _ai.canMove every FixedUpdate. Other code sets it to pause or resume path
        /// movement.
        /// </summary>
        [field: SerializeField] public bool CanMove { get; set; }
        public Transform CurrentTarget { get; private set; }
        /// <summary>
        /// Both flag sets are rebuilt every Update once the target is cached, and they stay all
        /// false until then.
        /// </summary>
        public Flags FollowerFlags { get; private set; }
        public Flags CurrentTargetFlags { get; private set; }

        /// <summary>
        /// Four contact booleans. The checks below only set OverStairs when IsGrounded is true and
        /// InStairs is false, and only set UnderStairs when InStairs is true.
        /// </summary>
        [Serializable]
        public struct Flags
        {
            [ToggleButtons("Is Grounded", "Is Grounded", true, 1f, null, null, "#0dff00", null, null, null)]
            public bool IsGrounded;
            [ToggleButtons("In Stairs", "In Stairs", true, 1f, null, null, "#0dff00", null, null, null)]
            public bool InStairs;
            [ToggleButtons("Over Stairs", "Over Stairs", true, 1f, null, null, "#0dff00", null, null, null)]
            public bool OverStairs;
            [ToggleButtons("Under Stairs", "Under Stairs", true, 1f, null, null, "#0dff00", null, null, null)]
            public bool UnderStairs;

            public Flags(bool isGrounded, bool inStairs, bool overStairs, bool underStairs)
            {
                IsGrounded = isGrounded;
                InStairs = inStairs;
                OverStairs = overStairs;
                UnderStairs = underStairs;
            }
        }

        private void Awake()
        {
            int entityLayer = (int)FollowerController.LayersDirectory.Entity;

            // The setting is global, not per object: player and entity layers stop colliding
            // everywhere.
            Physics2D.IgnoreLayerCollision((int)IanController.LayersDirectory.Player, entityLayer);

            _ai = GetComponent<AIPath>();
            _collider = GetComponent<Collider2D>();
            _rigidbody = GetComponent<Rigidbody2D>();

            // ResetGroundMask reads settings, so settings must be assigned before Awake runs.
            ResetGroundMask();
            // Stored before any ChangeGravity call, so ResetGravity restores the rigidbody's
            // authored scale.
            _baseGravity = _rigidbody.gravityScale;

        }

        private void Update()
        {
            // Until the cached target is the controller's existing target, the cached target is
            // refreshed and no flags, direction or AI target are updated this frame.
            if (!controller.Target || CurrentTarget != controller.Target)
            {
                CurrentTarget = controller.Target;
                return;
            }

            CurrentTargetFlags = GetCurrentTargetFlags();
            FollowerFlags = GetFlags(transform);

            UpdateCurrentDirection();

            _ai.target = CurrentTarget;
        }

        private void FixedUpdate()
        {
            _ai.canMove = CanMove;
            _ai.maxSpeed = CurrentSpeed;
            _ai.gravity = Vector3.down;
            _ai.groundMask = settings.GroundMask;

            // Leaving this branch does not restore gravity. A scale of 0 set by
            // HandleGroundCollision remains until ResetGravity or ChangeGravity is called
            // elsewhere.
            if (FollowerFlags.IsGrounded && !FollowerFlags.InStairs)
                HandleGroundCollision();

            // Computes the next pose for this physics step from fixedDeltaTime, then applies it.
            _ai.MovementUpdate(Time.fixedDeltaTime, out var nextPosition, out var nextRotation);
            _ai.FinalizeMovement(nextPosition, nextRotation);
        }

        public void MoveInDirection(Vector2 direction)
        {
            // The direction is not normalized, so its length scales the step. For example,
            // direction (1,0), speed 4 and a 0.02 s step move 0.08 units.
            _rigidbody.MovePosition(_rigidbody.position + (direction * CurrentSpeed * Time.deltaTime));
        }

        public void MoveToPosition(Vector2 position)
        {
            _rigidbody.MovePosition(position);
        }

        public void DisableStairTop()
        {
            // Casts a 2-unit ray down from Center against stair-top colliders. A hit carrying a
            // BasicPlatform lets this collider fall through it; a miss or no platform does
            // nothing.
            var hit = Physics2D.Raycast(controller.Center.position, Vector2.down, 2f, settings.StairTopMask);

            Debug.DrawRay(controller.Center.position, Vector2.down * 2, Color.white);

            if (!hit) return;

            if (hit.collider.TryGetComponent(out BasicPlatform platform))
                platform.FallThrough(_collider);
        }

        private void UpdateCurrentDirection()
        {
            // With no valid path, Direction keeps its previous value.
            if (!_ai.interpolator.valid) return;

            // The result is a unit vector toward AIPath's next steering point, or zero when the
            // follower is already on that point.
            Direction = (_ai.steeringTarget - transform.position).normalized;
        }

        /// <summary>
        /// Without snap, the speed eases toward the target by a factor of fixedDeltaTime ×
        /// Acceleration and jumps to the exact target once within 0.1. Example: current 0, target
        /// 5, step 0.02 and acceleration 10 give t 0.2 and a speed of 1.0. When the factor is 1 or
        /// more, Lerp clamps and the target is reached at once.
        /// </summary>
        public void UpdateSpeed(float targetSpeed, bool snap = false)
        {
            if (snap)
            {
                CurrentSpeed = targetSpeed;
                return;
            }
            else
            {
                CurrentSpeed = Mathf.Lerp(CurrentSpeed, targetSpeed, Time.fixedDeltaTime * settings.Acceleration);
                CurrentSpeed = (Mathf.Abs(targetSpeed - CurrentSpeed)) > 0.1f ? CurrentSpeed : targetSpeed;
            }
        }

        public void ChangeGravity(float gravityScale)
        {
            _rigidbody.gravityScale = gravityScale;
        }

        public void ResetGravity()
        {
            _rigidbody.gravityScale = _baseGravity;
        }

        public void GripSurface(bool grab = true)
        {
            // Clearing sharedMaterial to null drops the grip material from the rigidbody.
            if (grab)
                _rigidbody.sharedMaterial = GripMaterial;
            else
                _rigidbody.sharedMaterial = null;
        }

        public float RemainingPathLenght()
        {
            // Returns 0 both when no valid path exists and when the follower has arrived.
            if (!_ai.interpolator.valid) return 0f;
            return _ai.interpolator.remainingDistance;
        }

        public float DistanceToTarget()
        {
            // Needs a non-null CurrentTarget.
            return Vector2.Distance(transform.position, CurrentTarget.position);
        }

        public Vector3 DirectionToTarget()
        {
            // Not normalized, so its length equals the distance to the target.
            return (CurrentTarget.position - transform.position);
        }

        public void HandleGroundCollision()
        {
            int hitCount = 0;
            // hitCount is filled by reference with the number of the three rays that hit the
            // ground.
            Vector2 averageVerticalPosition = CalculateAverageVerticalPosition(ref hitCount);

            // No raycasts successfully hit the ground
            if (hitCount == 0)
            {
                ResetGravity();
                return;
            }

            // Snap to the average vertical position
            ChangeGravity(0);
            // Writing position directly teleports the body, and zero gravity keeps it from sinking
            // between snaps.
            _rigidbody.position = averageVerticalPosition;
        }

        private Vector2 CalculateAverageVerticalPosition(ref int hitCount)
        {
            // Three rays spaced 0.4 apart start 0.5 above the pivot and reach 1.5 down, so they
            // find ground from 0.5 above to 1.0 below the pivot.
            float raycastSeparation = 0.4f;
            float rayDistance = 1.5f;

            // Only y is replaced, so x keeps the rigidbody's current value.
            Vector2 defaultPosition = _rigidbody.position;
            Vector2 rayPositionCentral = transform.position + (Vector3.up * 0.5f);
            Vector2 rayPositionLeft = rayPositionCentral + (Vector2.left * raycastSeparation);
            Vector2 rayPositionRight = rayPositionCentral + (Vector2.right * raycastSeparation);

            float positionAccumulator = 0f;

            // Perform raycasts to detect ground beneath the character
            GroundRaycast(rayPositionCentral, rayDistance, ref hitCount, ref positionAccumulator);
            RaycastHit2D rightRay = GroundRaycast(rayPositionRight, rayDistance, ref hitCount, ref positionAccumulator);
            RaycastHit2D leftRay = GroundRaycast(rayPositionLeft, rayDistance, ref hitCount, ref positionAccumulator);

            if (hitCount == 0)
                return defaultPosition;

            // Height difference between the side rays raises the snap point: 0.1 gives 0.11, and
            // 0.2 or more gives the full 0.22 since Lerp clamps. A missed side ray gives none.
            float slopeInfluence = rightRay && leftRay ? Mathf.Lerp(0, .22f, (Mathf.Abs(rightRay.point.y - leftRay.point.y) / .2f)) : 0f;


            // Calculate the average vertical position
            float averageVerticalPosition = (positionAccumulator / hitCount);

            defaultPosition.y = averageVerticalPosition + slopeInfluence;

            return defaultPosition;
        }

        private RaycastHit2D GroundRaycast(Vector2 origin, float rayDistance, ref int hitCounter, ref float positionAccumulator)
        {
            // Uses the mutable groundMask field rather than settings.GroundMask, so
            // Add/RemoveLayerToGroundMask affect only these rays.
            RaycastHit2D hit = Physics2D.Raycast(origin, Vector2.down, rayDistance, groundMask);

            if (hit)
            {
                Debug.DrawRay(origin, Vector3.down * hit.distance, Color.green);
                hitCounter += 1;
                positionAccumulator += hit.point.y;
            }
            else
            {
                Debug.DrawRay(origin, Vector3.down * rayDistance, Color.red);
            }


            return hit;
        }

        private bool CheckGrounded(Vector2 position)
        {
            // A zero-distance box cast works as an overlap test of the offset box against ground
            // layers.
            return Physics2D.BoxCast(
                position + settings.GroundCheckBox.PositionOffset,
                settings.GroundCheckBox.Size,
                0,
                Vector2.down,
                0,
                settings.GroundMask);
        }

        private bool CheckStairs(Vector2 position)
        {
            // A zero-distance circle overlap at the given point against stairs layers.
            return Physics2D.CircleCast(
                position,
                settings.StairsCheckRadius,
                Vector2.down,
                0f,
                settings.StairsMask);
        }

        private bool CheckOverStairs(Vector2 position, bool isGrounded, bool inStairs)
        {
            bool leftCheck = Physics2D.BoxCast(
                position + settings.SidesCheckBox.LeftCheck.PositionOffset,
                settings.SidesCheckBox.LeftCheck.Size,
                0f,
                Vector2.down,
                0f,
                settings.StairsMask);

            bool rightCheck = Physics2D.BoxCast(
                position + settings.SidesCheckBox.RightCheck.PositionOffset,
                settings.SidesCheckBox.RightCheck.Size,
                0f,
                Vector2.down,
                0f,
                settings.StairsMask);

            // Over stairs means both side boxes touch stairs while the feet are on ground and the
            // body is not inside stairs.
            return leftCheck && rightCheck && isGrounded && !inStairs;
        }

        private bool CheckUnderStairs(Vector2 position, bool inStairs)
        {
            bool feetCheck = Physics2D.BoxCast(
                position + settings.FeetCheckBox.PositionOffset,
                settings.FeetCheckBox.Size,
                0,
                Vector2.down,
                0,
                settings.GroundMask);

            bool leftCheck = Physics2D.BoxCast(
                position + settings.SidesCheckBox.LeftCheck.PositionOffset,
                settings.SidesCheckBox.LeftCheck.Size,
                0,
                Vector2.down,
                0,
                settings.StairsMask);

            bool rightCheck = Physics2D.BoxCast(
                position + settings.SidesCheckBox.RightCheck.PositionOffset,
                settings.SidesCheckBox.RightCheck.Size,
                0,
                Vector2.down,
                0,
                settings.StairsMask);

            // Under stairs means the body is inside stairs with its feet on ground and neither
            // side box touching stairs.
            return !leftCheck && !rightCheck && feetCheck && inStairs;
        }

        /// <summary>
        /// Same checks as GetFlags, applied to CurrentTarget, which must be non-null.
        /// </summary>
        public Flags GetCurrentTargetFlags()
        {
            Flags flags = new(false, false, false, false)
            {
                IsGrounded = CheckGrounded(CurrentTarget.position),
                InStairs = CheckStairs(CurrentTarget.position + (Vector3.up * settings.StairsVerticalOffset)),
            };
            // OverStairs and UnderStairs depend on the two results above, so they are set after
            // the initializer.
            flags.OverStairs = CheckOverStairs(CurrentTarget.position, flags.IsGrounded, flags.InStairs);
            flags.UnderStairs = CheckUnderStairs(CurrentTarget.position, flags.InStairs);

            return flags;
        }

        public Flags GetFlags(Transform target)
        {
            Flags flags = new(false, false, false, false)
            {
                IsGrounded = CheckGrounded(target.position),
                InStairs = CheckStairs(target.position + (Vector3.up * settings.StairsVerticalOffset)),
            };
            flags.OverStairs = CheckOverStairs(target.position, flags.IsGrounded, flags.InStairs);
            flags.UnderStairs = CheckUnderStairs(target.position, flags.InStairs);

            return flags;
        }

        public void ResetGroundMask()
        {
            // Restores only the raycast mask. AIPath's own ground mask is reassigned from settings
            // every FixedUpdate regardless.
            groundMask = settings.GroundMask;
        }

        public void AddLayerToGroundMask(int layer)
        {
            layerHelper.AddLayer(ref groundMask, layer);
        }

        public void RemoveLayerFromGroundMask(int layer)
        {
            layerHelper.RemoveLayer(ref groundMask, layer);
        }

        public Vector2 GetDirection()
        {
            return Direction;
        }

        private void DrawPath()
        {
            // Draws a line between each pair of consecutive path points, and the loop returns on
            // reaching the last point.
            List<Vector3> points = _ai.path.vectorPath;

            for (int i = 0; i < points.Count; i++)
            {
                if (i == points.Count - 1) return;
                Gizmos.DrawLine(points[i], points[i + 1]);
            }
        }

        private void DrawDebugArrow(Vector2 origin, Vector2 direction, float size)
        {
            // Draws a shaft of length size plus two head strokes, each 0.2 × size back along the
            // shaft and 0.2 × size to either side.
            Vector2 endPoint = direction.normalized * size;
            Vector2 perpendicular = Vector2.Perpendicular(direction).normalized;

            Gizmos.color = Color.blue;
            Gizmos.DrawRay(origin, endPoint);

            Gizmos.color = Color.green;
            Gizmos.DrawRay(origin + endPoint, (-direction.normalized * size * 0.2f) + (perpendicular * size * 0.2f));
            Gizmos.color = Color.red;
            Gizmos.DrawRay(origin + endPoint, (-direction.normalized * size * 0.2f) - (perpendicular * size * 0.2f));
        }

    }
}
