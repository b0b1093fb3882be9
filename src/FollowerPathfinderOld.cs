/*
 * Senses where the follower stands relative to ground and stairs, keeps it pinned to the ground
 * with downward rays, and exposes speed, direction and movement helpers. In Update, it recomputes
 * grounded, in-stairs, over-stairs and under-stairs flags for itself and for its target, refreshes
 * the direction and caches the rigidbody position. It then pushes CanMove and CurrentSpeed into
 * the AIPath component. FixedUpdate snaps to the ground outside stairs and drops through stair
 * tops when heading down over them. Paths requested from the Seeker arrive in OnPathComplete,
 * which swaps the claimed path and rebuilds the interpolator.
 */
using System;
using System.Diagnostics;
using Pathfinding;
using Pathfinding.Util;
using Sirenix.OdinInspector;
using ThirdParties;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace Melretec.EKP
{
    /// <summary>
    /// Awake fetches all three of these required components with GetComponent.
    /// </summary>
    [RequireComponent(typeof(Seeker))]
    [RequireComponent(typeof(Rigidbody2D))]
    [RequireComponent(typeof(Collider2D))]
    public sealed class FollowerPathfinderOld : MonoBehaviour,ISlopeTopInteractor
    {
        #region Debug
        [Space(10)]
        [ToggleButtons("Show Debug","Show Debug",true,2f,"","","#29f1ff")]
        [SerializeField] private bool showDebug;
        /// <summary>
        /// Gates the green and red rays that GroundRaycast draws for the ground-snapping checks.
        /// </summary>
        [ToggleButtons("Show Debug Rays","Show Debug Rays")] [SerializeField] private bool showDebugRays;
        [ToggleButtons("Show Target Area","Show Target Area")] [SerializeField] private bool showTargetArea;
        #endregion
        [field: Space(10)]
        [field:SerializeField] public Vector2 Direction{ get; private set; }
        [field:SerializeField] public Transform CurrentTarget{ get; private set; }
        /// <summary>
        /// Changed only through UpdateSpeed. It is copied to AIPath.maxSpeed every frame and scales
        /// each MoveInDirection step.
        /// </summary>
        [field: SerializeField] public float CurrentSpeed { get; private set; }
        /// <summary>
        /// Copied into AIPath.canMove every frame, and it gates both the stair-top drop and
        /// UpdateVelocity in FixedUpdate.
        /// </summary>
        [field:ToggleButtons("Can Move","Can Move",backgroundColor:"#0dff00")] [field: SerializeField] public bool CanMove { get; set; }
        [field:ToggleButtons("Is Grounded","Is Grounded",backgroundColor:"#0dff00")] [field: SerializeField] public bool IsGrounded { get; private set; }
        [field:ToggleButtons("In Stairs","In Stairs",backgroundColor:"#0dff00")][field: SerializeField] public bool InStairs { get; private set; }
        [field:ToggleButtons("Over Stairs","Over Stairs",backgroundColor:"#0dff00")][field: SerializeField] public bool OverStairs { get; private set; }
        [field:ToggleButtons("Under Stairs","Under Stairs",backgroundColor:"#0dff00")] [field: SerializeField] public bool UnderStairs { get; private set; }
        /// <summary>
        /// The same four checks run at the target's position by GetCurrentTargetChecks, refreshed
        /// every frame.
        /// </summary>
        [field: SerializeField] public TargetFlags CurrentTargetFlags { get; private set; }
        
        /// <summary>
        /// Assigned at the end of Update, after the checks that read it, so each frame's sensing
        /// uses the previous frame's position, and the zero vector on the first frame.
        /// </summary>
        public Vector2 Position { get; private set; }
        /// <summary>
        /// Rebuilt from each successful path's vectorPath in OnPathComplete, with _cursor reset to
        /// its start.
        /// </summary>
        private PathInterpolator _interpolator = new PathInterpolator();
        
        [Serializable]
        public struct TargetFlags
        {
            [ToggleButtons("Is Grounded","Is Grounded",backgroundColor:"#0dff00")]
            public bool IsGrounded;
            
            [ToggleButtons("In Stairs","In Stairs",backgroundColor:"#0dff00")]
            public bool InStairs;
            
            [ToggleButtons("Over Stairs","Over Stairs",backgroundColor:"#0dff00")]
            public bool OverStairs;
            
            [ToggleButtons("Under Stairs","Under Stairs",backgroundColor:"#0dff00")]
            public bool UnderStairs;

            public TargetFlags(bool isGrounded, bool inStairs, bool overStairs, bool underStairs)
            {
                IsGrounded = isGrounded;
                InStairs = inStairs;
                OverStairs = overStairs;
                UnderStairs = underStairs;
            }
        }

        #region Debugging
        /// <summary>
        /// Debug overlay in a fixed 300x100 area at the top left. The interpolator line appears
        /// only after a completed path has produced a valid cursor.
        /// </summary>
        private void OnGUI()
        {
            GUILayout.BeginArea(new Rect(0, 60, 300, 100));
            GUILayout.Box($"State {controller.StateMachine.CurrentState}");
            GUILayout.Box($"Remaining path lenght {RemainingPathLenght()} ");
            if (_cursor.valid)
            {
                GUILayout.Box($"Remaining path interpolator {_cursor.remainingDistance} ");
            }

            GUILayout.EndArea();
        }
        #endregion
        
        #region Pathfinding variables
        
        [SerializeField] private LayerMask groundMask;
        /// <summary>
        /// Index in the current path's vectorPath, chosen by GetClosestPoint each time a path
        /// arrives.
        /// </summary>
        [SerializeField] private int currentPoint;
        [SerializeField] private FollowerController controller;
        [SerializeField] private FollowerSettings settings;
        [SerializeField] private Seeker seeker;
        [SerializeField] private float pointCloseEnough;
        /// <summary>
        /// Seconds added to Time.time after each successful path to set the next time-based
        /// recalculation.
        /// </summary>
        [SerializeField] private float pathRecalculationCooldown;
        /// <summary>
        /// Rate passed to UpdateSpeed's lerp. It is this component's own value, not
        /// FollowerSettings.Acceleration.
        /// </summary>
        [SerializeField] private float acceleration;
        private Collider2D _collider;
        private Rigidbody2D _rigidbody;
        
        /// <summary>
        /// Its PositionOffset and Size give the box that CheckGrounded overlaps against ground
        /// layers.
        /// </summary>
        [SerializeField] private FollowerBox groundBox;
        [SerializeField] private FollowerBox underStairsBox;
        /// <summary>
        /// The left and right boxes that both the over-stairs and under-stairs checks test against
        /// stair layers.
        /// </summary>
        [SerializeField] private SidesCheck overStairsBoxes;
        [SerializeField] private AIPath aI;
        /// <summary>
        /// When true, HandleGroundCollision returns at once, leaving both position and gravity
        /// scale untouched.
        /// </summary>
        private bool _stopGroundDetection = false;
        //Pathfinding
        private Transform _lastTarget;
        /// <summary>
        /// Target position at the last target-change or distance-triggered request, the reference
        /// for the distance threshold.
        /// </summary>
        private Vector2 _lastTargetPosition;
        private Path _path;
        private float _pathLenght;
        private float _nextPathRecalculationTime;
        private PathInterpolator.Cursor _cursor;

        #endregion

        #region Initialization

        private void Awake()
        {
            // These assignments replace any references set in the inspector.
            seeker = GetComponent<Seeker>();
            _collider = GetComponent<Collider2D>();
            _rigidbody = GetComponent<Rigidbody2D>();
            aI = GetComponent<AIPath>();
        }

        #endregion

        #region Pathfinding
            /// <summary>
            /// _lastTarget starts equal to CurrentTarget, so the first CalculateDynamicPath skips
            /// the target-change branch. It then compares against _lastTargetPosition, which is
            /// still the zero vector.
            /// </summary>
            private void Start()
        {
            ResetGroundMask();
            CurrentTarget = controller.Target;
            _lastTarget = CurrentTarget;
        }

        private void Update()
        {
            // The order matters: over-stairs and under-stairs take the grounded and in-stairs
            // results computed just before them.
            IsGrounded = CheckGrounded(Position);
            // The in-stairs test is centred on the controller's Center transform, not on Position
            // like the other three checks.
            InStairs = CheckStairs(controller.Center.position);
            OverStairs = CheckOverStairs(Position, IsGrounded, InStairs);
            UnderStairs = CheckUnderStairs(Position, InStairs);
            CurrentTargetFlags = GetCurrentTargetChecks();
            
            UpdateDirection();
            UpdateCurrentPoint();
            Position = _rigidbody.position;
            aI.canMove = CanMove;
            aI.maxSpeed = CurrentSpeed;
        }

        private void FixedUpdate()
        {
            // Inside stairs the ground rays are skipped entirely, so gravity scale stays at
            // whatever it was last set to.
            if (!InStairs)
            {
                HandleGroundCollision();
            }

            if (CanMove)
            {
                // This uses a 0.25 vertical threshold, stricter than the 0.1 deadzone the follower
                // states use for the same drop.
                if (OverStairs && Direction.y < -0.25f)
                {
                    DisableStairTop();
                }

                UpdateVelocity();
            }
        }
        /// <summary>
        /// Requests a path from the current position to the target in three prioritized cases.
        /// First, the target object changed. Second, it moved more than RecalculatePathDistance
        /// from the last recorded position; for example, a 0.7 move past a 0.5 threshold triggers a
        /// request. Third, the recalculation deadline has passed. Only the first two update
        /// _lastTargetPosition, and the deadline moves only when a path succeeds, so every call
        /// past the deadline requests again until one does.
        /// </summary>
        private void CalculateDynamicPath()
        {
            if (CurrentTarget != _lastTarget)
            {
                _lastTarget = CurrentTarget;
                _lastTargetPosition = CurrentTarget.position;
                seeker.StartPath(transform.position, CurrentTarget.position,OnPathComplete);
            }
            else if (Vector2.Distance(CurrentTarget.position, _lastTargetPosition) > settings.RecalculatePathDistance)
            {
                _lastTargetPosition = CurrentTarget.position;
                seeker.StartPath(transform.position, CurrentTarget.position,OnPathComplete);
            }
            else if(_nextPathRecalculationTime < Time.time)
            {
                seeker.StartPath(transform.position, CurrentTarget.position,OnPathComplete);
            }
        }

        /// <summary>
        /// The Vector3 difference converts to Vector2 by dropping z, and the result is not
        /// normalized.
        /// </summary>
        public Vector2 DirectionToTarget()
        {
            return CurrentTarget.position - transform.position;
        }
        
        public float DistanceToTarget()
        {
            return Vector2.Distance(transform.position,CurrentTarget.position);
        }

        public float TotalPathLenght()
        {
            return _pathLenght;
        }

        public float RemainingPathLenght()
        {
            return 100f;
        }

        /// <summary>
        /// The new path is claimed first so the Seeker's pooling keeps it. On success the previous
        /// path is released and replaced. On error only the new path is released and the old one
        /// stays in use.
        /// </summary>
        private void OnPathComplete(Path p)
        {
            p.Claim(this);
            if (!p.error)
            {
                if (_path != null)
                {
                    _path.Release(this);
                }

                _path = p;
                // The closest point is chosen against the new path using the current Direction and
                // stair flags, before the length and interpolator are reset.
                currentPoint = GetClosestPoint();
                _pathLenght = _path.GetTotalLength();
                // Only successful paths push the time-based deadline forward.
                _nextPathRecalculationTime = Time.time + pathRecalculationCooldown;
                _interpolator.SetPath(_path.vectorPath);
                _cursor = _interpolator.start;
            }
            else
            {
                p.Release(this);
                Debug.LogError($"A Path Error has happened:\n {p.errorLog}");
            }
        }

        /// <summary>
        /// Finds the nearest waypoint that lies ahead of the follower. Points are skipped when they
        /// are behind horizontally while outside stairs or while under stairs. They are also
        /// skipped when airborne in stairs and behind both horizontally and vertically. Outside
        /// stairs, near-vertical points are skipped too. For example, with Direction.x &gt; 0 and
        /// no stairs, a point at offset (-1, 0) is skipped, and so is one at (0.1, 0.6). If every
        /// point is skipped, index 0 is returned.
        /// </summary>
        private int GetClosestPoint()
        {
            float shortestDistance = Mathf.Infinity;
            int shortestDistanceID = 0;
            for (int i = 0; i < _path.vectorPath.Count; i++)
            {
                Vector2 distance = _path.vectorPath[i] - transform.position;
                // When Direction.x is exactly zero, only points with exactly zero horizontal
                // offset count as in direction.
                bool pointIsInDirection = (distance.x > 0 && Direction.x > 0) | (distance.x < 0 && Direction.x < 0) | (distance.x == 0 && Direction.x == 0);
                bool pointIsInVerticalDirection = (distance.y > 0 && Direction.y > 0) | (distance.y < 0 && Direction.y < 0) | (distance.y == 0 && Direction.y == 0);
                bool pointInStairsSurface = Mathf.Abs(distance.x) < 0.3f && Mathf.Abs(distance.y) > 0.4f;

                if (!InStairs && !pointIsInDirection)
                {
                    continue;
                }
                if (InStairs && !IsGrounded && !pointIsInVerticalDirection && !pointIsInDirection)
                {
                    continue;
                }

                if (UnderStairs && !pointIsInDirection)
                {
                    continue;
                }
                
                if (!InStairs && pointInStairsSurface)
                {
                    continue;
                }
                if (distance.magnitude< shortestDistance)
                {
                    shortestDistance = distance.magnitude;
                    shortestDistanceID = i;
                }
            }

            return shortestDistanceID;
        }
        
        private void UpdateDirection()
        {
            // Outside IdleDistance nothing changes. For example, with IdleDistance 3 and the
            // target 2 units straight right, Direction becomes (1, 0).
            if (DistanceToTarget() < settings.IdleDistance)
            {
                Direction = DirectionToTarget().normalized;
                return;
            }
        }

        private void UpdateCurrentPoint()
        {
        }

        #endregion

        
        /// <summary>
        /// Restores the settings mask after any Add/Remove layer edits. These edits affect only the
        /// ground-snapping rays; CheckGrounded reads settings.GroundMask directly, so IsGrounded
        /// ignores them.
        /// </summary>
        public void ResetGroundMask()
        {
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

        
        /// <summary>
        /// Pins the body to the averaged ground height with gravity off when any of the three rays
        /// hits. With no hits, gravity scale goes back to 1 so the follower falls.
        /// </summary>
        public void HandleGroundCollision()
        {
            if (_stopGroundDetection == true)
            {
                return;
            }
            int hitCount = 0;

            Vector2 averageVerticalPosition = CalculateAverageVerticalPosition(ref hitCount);

            if (hitCount != 0)
            {
                _rigidbody.gravityScale = 0;
                _rigidbody.position = averageVerticalPosition;
            }
            else
            {
                _rigidbody.gravityScale = 1;
            }
        }

        /// <summary>
        /// Casts three rays down from 0.5 above the transform, at the centre and 0.4 to each side.
        /// Each ray is 1.5 long, so ground up to 1.0 below the transform is found. The result keeps
        /// the rigidbody's x and sets y to the mean hit height plus a slope offset.
        /// </summary>
        private Vector2 CalculateAverageVerticalPosition(ref int hitCount)
        {
            float raySpacing = 0.4f;
            float rayMaxDistance = 1.5f;

            Vector2 averagePosition = _rigidbody.position;
            Vector2 rayOrigin = transform.position + Vector3.up*0.5f;
            float averageHitPosition = 0;
            
            //top centre ray check
            GroundRaycast(rayOrigin, rayMaxDistance, ref hitCount,ref averageHitPosition);
            
            //top right ray check
            RaycastHit2D hitR = GroundRaycast(rayOrigin + Vector2.right*raySpacing, rayMaxDistance,ref hitCount,ref averageHitPosition);
            
            //top left ray check
            RaycastHit2D hitL = GroundRaycast(rayOrigin + Vector2.left*raySpacing, rayMaxDistance,ref hitCount,ref averageHitPosition);

            // Return position if not hit
            if (hitCount == 0)
            {
                return averagePosition;
            }
            
            //Average top position calculation
            float offsets = hitR && hitL ? Mathf.Lerp(0f,0.22f,Mathf.Abs(hitR.point.y - hitL.point.y) / 0.2f) : 0f;

            float verticalPosition = averageHitPosition / hitCount;

            averagePosition.y = verticalPosition+offsets;
            return averagePosition;
        }

        /// <summary>
        /// On a hit, it increments the shared counter and adds the hit's y to the accumulator. The
        /// hit is returned so the caller can compare side heights.
        /// </summary>
        private RaycastHit2D GroundRaycast(Vector2 origin, float rayDistance,ref int hitCounter, ref float positionAccumulator)
        {
            RaycastHit2D hit = Physics2D.Raycast(origin, Vector2.down, rayDistance, groundMask);

            if (hit)
            {
                if (showDebugRays)
                {
                    Debug.DrawRay(origin, Vector3.down * hit.distance, Color.green);
                }
                
                hitCounter++;
                positionAccumulator += hit.point.y;
            }
            else
            {
                if (showDebugRays)
                {
                    Debug.DrawRay(origin,Vector3.down * rayDistance,Color.red);
                }
            }

            return hit;
        }

        private void UpdateVelocity()
        {
        }

        /// <summary>
        /// Step is direction × CurrentSpeed × Time.deltaTime. The direction is not normalized, so
        /// its length scales the step.
        /// </summary>
        public void MoveInDirection(Vector2 direction)
        {
            _rigidbody.MovePosition(_rigidbody.position + direction * CurrentSpeed * Time.deltaTime);
        }

        public void MoveToPosition(Vector2 position)
        {
            _rigidbody.MovePosition(position);
        }

        /// <summary>
        /// The cast length is Direction.magnitude, about 1 when Direction is normalized and zero
        /// while it is still the zero vector. The debug ray is always drawn 2 units long. A hit
        /// platform receives this follower's collider through FallThrough.
        /// </summary>
        public void DisableStairTop()
        {
            LayerMask stairTopMask = settings.StairTopMask;
            RaycastHit2D hit = Physics2D.Raycast(controller.Center.position, Vector2.down * 2f, Direction.magnitude, stairTopMask);
            Debug.DrawRay(controller.Center.position, Vector2.down * 2, Color.white);

            if (!hit)
            {
                return;
            }

            if (hit.collider.TryGetComponent(out BasicPlatform platform))
            {
                platform.FallThrough(_collider, 5f);
            }
            
        }
        
        /// <summary>
        /// With snap the target is taken at once. Otherwise it lerps by fixedDeltaTime ×
        /// acceleration and snaps when within 0.1. For example, from 0 toward 5 with a step of 0.02
        /// and acceleration 10, t = 0.2 gives 1.0; at 4.95 the gap of 0.05 snaps it to 5.
        /// </summary>
        public void UpdateSpeed(float targetSpeed, bool snap = false)
        {
            if (snap)
            {
                CurrentSpeed = targetSpeed;
                return;
            }
            CurrentSpeed = Mathf.Lerp(CurrentSpeed, targetSpeed, Time.fixedDeltaTime * acceleration);
            CurrentSpeed = Mathf.Abs(targetSpeed - CurrentSpeed) > 0.1f ? CurrentSpeed : targetSpeed;
            
        }

        public void ChangeGravity(float gravityScale)
        {
            _rigidbody.gravityScale = gravityScale;
        }

        private bool CheckGrounded(Vector2 position)
        {
            // A zero-distance BoxCast acts as an overlap test of the ground box at that position.
            RaycastHit2D hit = Physics2D.BoxCast(position + groundBox.PositionOffset, groundBox.Size, 0, Vector2.down,0, settings.GroundMask);
            
            return hit;
        }

        private bool CheckStairs(Vector2 position)
        {
            // Zero-distance circle cast acts as an overlap test of radius StairsCheckRadius
            // against stair layers.
            RaycastHit2D hit = Physics2D.CircleCast(position, settings.StairsCheckRadius, Vector2.down, 0, settings.StairsMask);
            return hit;
        }
        
        private bool CheckOverStairs(Vector2 position, bool isGrounded, bool inStairs)
        {
            int mask = settings.StairsMask;

            RaycastHit2D hitLeft = Physics2D.BoxCast(position + overStairsBoxes.LeftCheck.PositionOffset, overStairsBoxes.LeftCheck.Size, 0,Vector2.down,0,mask);
            RaycastHit2D hitRight = Physics2D.BoxCast(position + overStairsBoxes.RightCheck.PositionOffset, overStairsBoxes.RightCheck.Size, 0, Vector2.down,0,mask);

            // Over stairs means both side boxes touch stairs while grounded and not inside a stair
            // volume.
            return hitLeft && hitRight && isGrounded && !inStairs;
        }
        
        private bool CheckUnderStairs(Vector2 position, bool inStairs)
        {
            RaycastHit2D centerHit = Physics2D.BoxCast(position + underStairsBox.PositionOffset, underStairsBox.Size, 0,Vector2.down,0,settings.GroundMask);
            RaycastHit2D hitLeft = Physics2D.BoxCast(position + overStairsBoxes.LeftCheck.PositionOffset, overStairsBoxes.LeftCheck.Size, 0,Vector2.down,0,settings.StairsMask);
            RaycastHit2D hitRight = Physics2D.BoxCast(position + overStairsBoxes.RightCheck.PositionOffset, overStairsBoxes.RightCheck.Size, 0, Vector2.down,0,settings.StairsMask);

            // Under stairs means inside a stair volume with the centre box on ground and neither
            // side box touching stairs.
            return !hitLeft && !hitRight && centerHit && inStairs;
        }

        public TargetFlags GetCurrentTargetChecks()
        {
            TargetFlags flags = new TargetFlags();
            flags.IsGrounded = CheckGrounded(CurrentTarget.position);
            // The target's stair test is lifted by the radius plus 0.1, 0.43 with the default 0.33
            // radius.
            flags.InStairs = CheckStairs(CurrentTarget.position + Vector3.up*(settings.StairsCheckRadius + 0.1f));

            // Gives the same result as GetTargetChecks(CurrentTarget), and it needs a non-null
            // CurrentTarget every frame since Update calls it.
            flags.OverStairs = CheckOverStairs(CurrentTarget.position, flags.IsGrounded, flags.InStairs);

            flags.UnderStairs = CheckUnderStairs(CurrentTarget.position,flags.InStairs);
            return flags;
        }
        
        public TargetFlags GetTargetChecks(Transform target)
        {
            TargetFlags flags = new TargetFlags();
            flags.IsGrounded = CheckGrounded(target.position);
            flags.InStairs = CheckStairs(target.position + Vector3.up*(settings.StairsCheckRadius + 0.1f));

            flags.OverStairs = CheckOverStairs(target.position, flags.IsGrounded, flags.InStairs);

            flags.UnderStairs = CheckUnderStairs(target.position,flags.InStairs);
            return flags;
        }
        
        /// <summary>
        /// Draws the box relative to the transform position, matching the offsets the casts use.
        /// </summary>
        void DrawFollowerBox(Color color, FollowerBox box)
        {
            Gizmos.color = color;
            Gizmos.DrawWireCube((Vector2) transform.position + box.PositionOffset, box.Size);
        }

        /// <summary>
        /// Draws a shaft of length size along direction plus two head strokes, each going back 0.2
        /// × size and 0.2 × size to one side. A zero direction draws nothing visible.
        /// </summary>
        private void DrawDebugArrow(Vector2 origin, Vector2 direction,float size)
        {
            Vector2 endPoint = direction.normalized * size;
            Vector2 left = Vector2.Perpendicular(direction).normalized;
            Gizmos.color = Color.blue;
            Gizmos.DrawRay(origin, endPoint);
            Gizmos.color = Color.green;
            Gizmos.DrawRay(origin + endPoint, -direction.normalized * size * 0.2f + left*size *0.2f);
            Gizmos.color = Color.red;
            Gizmos.DrawRay(origin + endPoint, -direction.normalized * size * 0.2f - left*size *0.2f);
        }
    }
}
