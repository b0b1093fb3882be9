/*
 * Moves the player entity by raycasts and shape casts against layers from IanSettings: speed with
 * acceleration and deceleration, snapping to the ground, dropping through platforms, stairs
 * movement and wall detection. The controller's input is taken in Awake and read by the speed and
 * direction updaters, which scale by Time.fixedDeltaTime and so assume one call per physics step.
 * Ground snapping casts against groundMask, which Start resets from settings and the platform
 * helpers widen or narrow. FallThroughPlatform stores a timestamp that makes HandleGroundCollision
 * ignore hits for a set time, and reading Grounded refreshes the coyote timer that FixedUpdate
 * counts down.
 */
namespace Melretec.EKP {
    using UnityEngine;

    public sealed class IanPhysics : BaseEntityPhysics, ISlopeTopInteractor {
        [SerializeField] private bool showDebugRays;
        /// <summary>
        /// Casts the base settings with as, so if they are not IanSettings this is null and every
        /// member that reads Settings throws.
        /// </summary>
        private IanSettings Settings => settings as IanSettings;

        private IanInput _input;
        /// <summary>
        /// Set to CoyoteTime whenever IsGrounded finds ground and lowered by fixedDeltaTime each
        /// FixedUpdate, so it keeps going negative while airborne; only its sign matters to
        /// OnCoyoteTime.
        /// </summary>
        private float _coyoteTimer;
        /// <summary>
        /// Written by CalculateSlopeDirection through ref in UpdateSpeed when slopes are allowed,
        /// and added to the averaged ground height in CalculateAverageVerticalPosition; without a
        /// slope update it keeps its last value.
        /// </summary>
        private float _onSlopeOffset;
        /// <summary>
        /// Time.time of the last successful FallThroughPlatform; it starts at 0, so
        /// FallingThroughPlatform also reads true during the first FallingThroughPlatformTime
        /// seconds of play.
        /// </summary>
        private float _startedFallingThroughPlatform;
        private float _speed;
        private int _verticalDirection;
        private int _previousVerticalDirection;

        /// <summary>
        /// Reading this is not side-effect free: a hit resets the coyote timer.
        /// </summary>
        public override bool Grounded => IsGrounded();
        public bool OnStairs => CheckStairs();
        public bool OverStairs => StandingOverStairs();
        public bool OnCoyoteTime => _coyoteTimer > 0;
        public bool IsTouchingWall => CheckWall();
        public float CoyoteTimer { get => _coyoteTimer; set => _coyoteTimer = value; }
        /// <summary>
        /// Any int is clamped, so only -1, 0 or 1 are stored.
        /// </summary>
        public int VerticalDirection { get => _verticalDirection; set => _verticalDirection = Mathf.Clamp(value, -1, 1); }
        public float WallTouchingDirection { get; set; }
        /// <summary>
        /// Example: a drop started at Time.time 10.0 with FallingThroughPlatformTime 0.3 reads true
        /// until Time.time passes 10.3.
        /// </summary>
        public bool FallingThroughPlatform => _startedFallingThroughPlatform + Settings.FallingThroughPlatformTime > Time.time;

        protected override void Awake() {
            // Reads the inherited controller field before base.Awake runs, so it must already be
            // set and be an IanController, otherwise the Input access throws.
            var controller = this.controller as IanController;
            _input = controller.Input;
            base.Awake();
        }

        protected override void Start() {
            // groundMask is filled before base.Start so any ground cast made from there already
            // has a mask.
            ResetGroundMask();
            base.Start();
        }

        protected override void FixedUpdate() {
            base.FixedUpdate();
            // Counts down after the base physics step, at a fixed rate per step.
            _coyoteTimer -= Time.fixedDeltaTime;
        }

        private void OnGUI() {
        }

        #region Movement Methods

        /// <summary>
        /// Updates sprint speed and current velocity
        /// </summary>
        /// <param name="velocity">Velocity used</param>
        /// <param name="AllowSlope">Whether slope check should be made or not.</param>
        /// <param name="stop">If stop is activated the player's speed will decrease</param>
        public void UpdateSpeed(Vector2 velocity, float maxSpeed, bool AllowSlope = false, bool stop = false) {
            //Acceleration and deceleration
            if (_input.Direction.x != 0 && !stop) {
                // Example: Acceleration 20 with fixedDeltaTime 0.02 adds 0.4 per step, reaching a
                // max speed of 4 after 10 steps.
                Speed += Settings.Acceleration * Time.fixedDeltaTime;
            }
            else {
                // Runs both with no horizontal input and when stop is set, so stop brakes even
                // while a key is held.
                Speed -= Settings.Deceleration * Time.fixedDeltaTime;
            }
            // Keeps Speed a non-negative magnitude; the sign comes from HorizontalDirection.
            Speed = Mathf.Clamp(Speed, 0, maxSpeed);

            velocity.x = Speed * HorizontalDirection;
            
            // Checking if we are trying to walk on a slope
            if (AllowSlope) {
                // Replaces the whole velocity, y included, with the slope direction times the
                // signed speed; without this branch the y of the passed velocity is kept as is.
                velocity = CalculateSlopeDirection(controller.Center, Settings.GroundRaycastHorizontalOffset, Settings.SlopeRaycastLeght, ref _onSlopeOffset, showDebugRays) * Speed * HorizontalDirection;
            }
            CurrentVelocity = velocity;
        }

        #endregion

        #region Ground Check and Ground Collision Methods

        public void FallThroughPlatform() {
            // Casts against PlatformLayer, not groundMask, so a platform is found even if it is
            // currently left out of the ground mask.
            var hit = Physics2D.Raycast(controller.Center, Vector2.down, Settings.CenterGroundRaycastDistance, Settings.PlatformLayer);

            // If there is no platform under the player
            if (!hit)
                return;

            if (!hit.collider.TryGetComponent<IPlatform>(out var platform))
                return;

            if (!platform.CanFallThrough())
                return;

            // The platform is handed this entity's collider to let it through before the time is
            // stored and the downward impulse applied.
            platform.FallThrough(collider);

            _startedFallingThroughPlatform = Time.time;

            // Jump down a platform
            AddForce(Vector2.down * Settings.FallDownForce, ForceMode2D.Impulse);
        }

        public void HandleGroundCollision() {
            // Updates the player position and gets the hit count
            int hitCount = 0;
            // hitCount is filled by the three ground rays; with no hit the returned position is
            // the current one.
            var averagePosition = CalculateAverageVerticalPosition(ref hitCount);

            // If we are avoiding the ground mask on purpose we need to manually reset our gravity scale.
            if (FallingThroughPlatform)
                hitCount = 0;

            // No ground under the feet, or a drop in progress: gravity is restored so the body
            // falls normally.
            if (hitCount == 0) {
                rigidbody.gravityScale = Settings.GravityScale;
                return;
            }

            // On ground the vertical velocity is cleared and gravity switched off, then the body
            // is placed at the averaged ground height; this keeps it pinned instead of bouncing on
            // contacts.
            ResetVerticalVelocity();
            rigidbody.gravityScale = 0;
            rigidbody.position = averagePosition;
        }

        private Vector2 CalculateAverageVerticalPosition(ref int hitCount) {
            // We should maintain our current X position.
            var targetPosition = rigidbody.position;

            // One ray from the center and one on each side at GroundRaycastHorizontalOffset; the
            // side rays use their own distance.
            var origin = controller.Center;
            float positionAccumulator = 0;
            GroundRaycast(origin, Settings.CenterGroundRaycastDistance, ref hitCount, ref positionAccumulator);
            GroundRaycast(origin + Vector2.right * Settings.GroundRaycastHorizontalOffset, Settings.SidesGroundRaycastDistance, ref hitCount, ref positionAccumulator);
            GroundRaycast(origin + Vector2.left * Settings.GroundRaycastHorizontalOffset, Settings.SidesGroundRaycastDistance, ref hitCount, ref positionAccumulator);

            // If we don't hit anything we don't update our position.
            if (hitCount == 0)
                return targetPosition;

            // We average the hits
            float averagePosition = positionAccumulator / hitCount;

            // We then update our Y position accordingly to the ground and the slopes.
            targetPosition.y = averagePosition + _onSlopeOffset;
            // Example: hits at y 1.0, 1.0 and 1.3 average to 1.1, and with an _onSlopeOffset of
            // 0.2 the target y is 1.3 while x stays unchanged.
            return targetPosition;
        }

        /// <summary>
        /// Returns true if hit
        /// </summary>
        private RaycastHit2D GroundRaycast(Vector2 origin, float rayDistance, ref int hitCounter, ref float positionAccumulator) {
            // Uses the changeable groundMask, not the fixed GroundLayer, so layers added or
            // removed by platforms change what the snapping sees.
            var hit = Physics2D.Raycast(origin, Vector2.down, rayDistance, groundMask);

            if (hit) {
                if (showDebugRays) {
                    Debug.DrawRay(origin, Vector3.down * hit.distance, Color.green);
                }
                // The counter and accumulator only grow on a hit, which lets callers sum several
                // rays and average them.
                hitCounter++;
                positionAccumulator += hit.point.y;
                return hit;
            }

            if (showDebugRays) {
                Debug.DrawRay(origin, Vector3.down * rayDistance, Color.red);
            }
            return hit;
        }

        #endregion

        #region IPlatform Interaction Methods

        /// <summary>
        /// Restores the mask to the configured ground layers, undoing any AddLayer or RemoveLayer
        /// calls.
        /// </summary>
        public void ResetGroundMask() {
            groundMask = Settings.GroundLayer;
        }

        public void AddLayerToGroundMask(int layer) {
            layerHelper.AddLayer(ref groundMask, layer);
        }

        public void RemoveLayerFromGroundMask(int layer) {
            layerHelper.RemoveLayer(ref groundMask, layer);
        }

        #endregion

        #region Stairs Methods

        public void MoveDownStairs() {
            // Uses the same groundMask ray as snapping, so only a platform the mask currently
            // includes can be stepped down from.
            var hit = GroundRaycast(controller.Center, Settings.CenterGroundRaycastDistance);

            if (hit && hit.collider.TryGetComponent<IPlatform>(out var platform)) {
                platform.FallThrough(collider);
                // After the platform lets the collider through, the body is nudged 0.05 units
                // down.
                MovePosition(Position + Vector2.down * 0.05f);
            }
        }

        /// <summary>
        /// Returns true if can move down one unit.
        /// </summary>
        private bool StandingOverStairs() {
            // Two 0.1 boxes sit 0.35 below the position and 0.4 to each side, one per foot; with
            // zero cast distance each BoxCast only tests overlap at that spot.
            Vector2 rectSize = new Vector2(0.1f, 0.1f);
            Vector2 leftFootoffset = Position + Vector2.down * 0.35f + Vector2.left * 0.4f;
            Vector2 rightFootoffset = Position + Vector2.down * 0.35f + Vector2.right * 0.4f;
            var hitLeft =  Physics2D.BoxCast(leftFootoffset, rectSize, 0.0f, Vector2.down, 0.0f, Settings.StairsLayer);
            var hitRight = Physics2D.BoxCast(rightFootoffset, rectSize, 0.0f, Vector2.down, 0.0f, Settings.StairsLayer);
            
            // Both feet must overlap stairs, and the player must be grounded, which also refreshes
            // the coyote timer.
            if (!hitLeft || !hitRight)
                return false;

            if (!Grounded)
                return false;

            return true;
        }

        /// <summary>
        /// Returns true if player is on stairs
        /// </summary>
        private bool CheckStairs() {
            // A zero-distance circle cast, used as an overlap test, StairsVerticalCheckOffset
            // above the position.
            if (!Physics2D.CircleCast(Position + Vector2.up * Settings.StairsVerticalCheckOffset, Settings.StairsCheckRadius, Vector2.down, 0, Settings.StairsLayer))
                return false;

            return true;
        }

        public void UpdateStairsMovement(ref float speed, float maxSpeed, bool stop = false) {
            // Acceleration and deceleration
            if (_input.Direction != Vector2.zero && !stop) {
                // Unlike UpdateSpeed, any input direction, vertical included, accelerates.
                Speed += Settings.StairsAcceleration * Time.fixedDeltaTime;
            }
            else {
                Speed -= Settings.StairsDeceleration * Time.fixedDeltaTime;
            }
            Speed = Mathf.Clamp(Speed, 0, maxSpeed);

            if (_input.Direction != Vector2.zero && !stop) {
                // While moving, velocity follows the raw input vector; without input it keeps the
                // last input direction so the player slows down along it rather than stopping at
                // once.
                CurrentVelocity = (_input.Direction * Speed);
                return;
            }
            // Slowing down
            CurrentVelocity = _input.LastDirection * Speed;
        }

        public bool OnStairsEdge() {
            // Tests a 0.1 box 0.6 units ahead on the facing side; true when no stairs are found
            // there.
            var origin = Position + Vector2.right * (0.6f * HorizontalDirection);
            var rectSize = new Vector2(0.1f, 0.1f);
            var isOverAir = !Physics2D.BoxCast(origin, rectSize, 0.0f, Vector2.right, 0, Settings.StairsLayer);
            return isOverAir;
        }

        #endregion

        #region Direction Methods

        public bool CheckWall() {
            var   origin           = rigidbody.position;
            var   normalAverage    = Vector2.zero;
            float raycastDistance  = Settings.WallRaycastDistance;

            // A single ray 0.2 above the body's position, in the facing direction.
            if (WallRaycast(origin + Vector2.up * 0.2f, ref raycastDistance, ref normalAverage)) {
                // Surfaces whose normal is within WallMinAngle of up count as floor or slope.
                // Example: with WallMinAngle 60 a 45 degree slope is not a wall, while a vertical
                // face with a normal at 90 degrees is.
                if (Vector2.Angle(Vector2.up, normalAverage) < Settings.WallMinAngle)
                    return false;
                // Remembers which side the wall was found on, as the current facing.
                WallTouchingDirection = HorizontalDirection;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true if hit
        /// </summary>
        private bool WallRaycast(Vector2 origin, ref float wallDistance, ref Vector2 normalAverage) {
            var hit =  Physics2D.Raycast(origin, Vector2.right * HorizontalDirection, Settings.WallRaycastDistance, Settings.WallLayer);

            if (hit) {
                Debug.DrawRay(origin, Vector3.right * (HorizontalDirection * hit.distance), Color.green);
                wallDistance = hit.distance;
                normalAverage += hit.normal;
                return true;
            }
            else {
                Debug.DrawRay(origin, Vector3.right * (HorizontalDirection * Settings.WallRaycastDistance), Color.red);
                normalAverage += Vector2.zero;
                wallDistance = Settings.WallRaycastDistance;
                return false;
            }
        }

        public void UpdateHorizontalDirection() {
            // The previous value is stored on every call, so after a call with no horizontal input
            // it equals the current one.
            PreviousHorizontalDirection = HorizontalDirection;
            if (_input.Direction.x == 0)
                return;

            // Sign is only reached for nonzero input, so the direction stays at -1 or 1 and keeps
            // its last value when input stops.
            HorizontalDirection = Mathf.Sign(_input.Direction.x);
        }

        public void UpdateVerticalDirection() {
            if (_input.Direction.y == 0)
                return;

            // Unlike the horizontal update, the previous vertical direction changes only when
            // there is vertical input.
            _previousVerticalDirection = VerticalDirection;
            VerticalDirection = (int)Mathf.Sign(_input.Direction.y);
        }

        #endregion

        #region Utility Methods

        private bool IsGrounded() {
            // A zero-distance 0.8 by 0.5 box overlap at the position, against the fixed
            // GroundLayer rather than groundMask.
            bool isGrounded = Physics2D.BoxCast(Position, new Vector2(0.8f, 0.5f), 0, Vector2.down, 0, Settings.GroundLayer);
            if (isGrounded) {
                _coyoteTimer = Settings.CoyoteTime;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Single-ray form for callers that need the hit only; the counters are throwaway locals.
        /// </summary>
        private RaycastHit2D GroundRaycast(Vector2 origin, float rayDistance) {
            int hitCount = 0;
            float positionAccumulator = 0;
            return GroundRaycast(origin, rayDistance, ref hitCount, ref positionAccumulator);
        }

        /// <summary>
        /// These shortcuts take the max speed from the base settings; the stairs form moves through
        /// the _speed field.
        /// </summary>
        public void UpdateSpeed(Vector2 velocity, bool allowSlope = false, bool stop = false) => UpdateSpeed(velocity, settings.MaxSpeed, allowSlope, stop);
        public void UpdateSpeed(bool allowSlope = false, bool stop = false) => UpdateSpeed(CurrentVelocity, settings.MaxSpeed, allowSlope, stop);
        public void UpdateStairsMovement(float maxSpeed, bool stop = false) => UpdateStairsMovement(ref _speed, maxSpeed, stop);

        #endregion

        private void OnDrawGizmos() {
        }

    }
}
