/*
 * Wraps an entity's Rigidbody2D to expose position, velocity, gravity, drag and mass, along with a
 * clamped horizontal facing, and adds jump-force and slope-direction helpers. OnValidate, which
 * Awake also runs, fills the rigidbody, collider and controller from this GameObject and then
 * copies the controller's settings, which the slope calculation reads. Grounded is a virtual
 * property for subclasses to override. Speed is a plain stored value that ResetVelocity also
 * zeroes.
 */
using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Guarantees a Rigidbody2D on this object, so the GetComponent lookup in OnValidate can find
    /// one.
    /// </summary>
    [RequireComponent(typeof(Rigidbody2D))]
    public abstract class BaseEntityPhysics : MonoBehaviour
    {
        /// <summary>
        /// The slope raycasts hit only these layers.
        /// </summary>
        [SerializeField] protected LayerMask groundMask;

        [SerializeField] protected Rigidbody2D rigidbody;
        [SerializeField] protected Collider2D collider;
        [SerializeField] protected BaseEntityController controller;


        /// <summary>
        /// Not serialized; taken once from the controller in OnValidate and read when both slope
        /// rays hit.
        /// </summary>
        protected BaseEntitySettings settings;


        private float _horizontalDirection;

        public Vector2 Position
        {
            get => rigidbody.position;
            // The setter goes through MovePosition, so the move lands on the next physics step and
            // reading Position right away can still return the old value.
            set => rigidbody.MovePosition(value);
        }

        public float GravityScale { get => rigidbody.gravityScale; set => rigidbody.gravityScale = value; }
        public float Drag { get => rigidbody.drag; set => rigidbody.drag = value; }
        public float Speed { get; set; }
        /// <summary>
        /// Scale times world gravity y; with gravity -9.81 and scale 2 this gives -19.62, which is
        /// negative while gravity points down.
        /// </summary>
        public float GravityScaled => rigidbody.gravityScale * Physics2D.gravity.y;
        public float Mass { get => rigidbody.mass; set => rigidbody.mass = value; }

        public float PreviousHorizontalDirection { get; set; }
        /// <summary>
        /// Any value is clamped to [-1, 1], so 3 is stored as 1 and -0.4 stays -0.4.
        /// </summary>
        public float HorizontalDirection { get => _horizontalDirection; set => _horizontalDirection = Mathf.Clamp(value, -1f, 1f); }

        /// <summary>
        /// Uses a 0.1 tolerance: turning from 1 to -1 gives a difference of 2, which counts as a
        /// change, while equal values do not.
        /// </summary>
        public bool HorizontalDirectionChanged => Mathf.Abs(HorizontalDirection - PreviousHorizontalDirection) > 0.1f;

        public Vector2 CurrentVelocity { get => rigidbody.velocity; set => rigidbody.velocity = value; }
        public virtual bool Grounded { get;}

        protected virtual void Awake()
        {
            OnValidate();
            // Both start at 1, so the entity faces right and HorizontalDirectionChanged starts out
            // false.
            HorizontalDirection = PreviousHorizontalDirection = 1;
        }

        protected virtual void Start()
        {

        }

        protected virtual void Update()
        {
        }
        
        protected virtual void FixedUpdate()
        {

        }

        protected virtual void LateUpdate()
        {
        }

        protected virtual void OnDestroy()
        {

        }

        protected virtual void OnEnable()
        {
        
        }
        
        protected virtual void OnDisable()
        {
            
        }

        protected virtual void OnValidate()
        {
            if(rigidbody == null)
            {
                rigidbody = GetComponent<Rigidbody2D>();
            }

            if(collider == null)
            {
                collider = GetComponent<Collider2D>();
            }

            if(controller == null)
            {
                controller = GetComponent<BaseEntityController>();
            }
            
            // Without a controller, it warns and leaves settings unset. CalculateSlopeDirection
            // needs settings whenever both rays hit.
            if (!controller)
            {
                Debug.LogWarning("No Entity Controller found on " + gameObject.name, this);
                return;
            }

            // ??= keeps any settings already assigned, so later validations do not replace them.
            settings ??= controller.Settings;
        }


        public void ResetVelocity()
        {
            CurrentVelocity = Vector2.zero;
            // Unlike the single-axis resets, this also clears Speed.
            Speed = 0;
        }

        public void ResetVerticalVelocity()
        {
            CurrentVelocity = new Vector2(CurrentVelocity.x, 0);
        }

        public void ResetHorizontalVelocity()
        {
            CurrentVelocity = new Vector2(0, CurrentVelocity.y);
        }

        public void MovePosition(Vector2 position)
        {
            rigidbody.MovePosition(position);
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            rigidbody.AddForce(force, mode);
        }

        public float CalculateJumpForce(float height)
        {
            // Gives the take-off speed sqrt(-2·g·h) times mass. With GravityScaled -20, height 2
            // and mass 1, that is sqrt(80) ≈ 8.94. GravityScaled must be negative, or Mathf.Sqrt
            // gets a negative argument and returns NaN.
            return Mathf.Sqrt(-2f * GravityScaled * height) * rigidbody.mass;
        }

        public float CalculateJumpForce(float height, float gravityScale)
        {
            // Here the caller passes gravity already signed and scaled, and it must be negative
            // for the same reason.
            return Mathf.Sqrt(-2f * gravityScale * height) * rigidbody.mass;
        }

        /*
         * To calculate slope direction, we need to know the center point of the entity cast  
         * and the horizontal offset (how far apart the raycasts are to be shot).
         * 
         * We need to take into account the bound points between each raycast to calculate the perpendicular angle for boundaries.
         * Because of irregular surfaces.
         * 
         */
        public Vector2 CalculateSlopeDirection(Vector2 centerCastPosition, float horizontalOffset, 
            float rayLenght, ref float slopeOffset, bool debug = false)
        {

            /*
             * the directions
             */
            Vector2 slopePerpendicularDirection = Vector2.right;

            /*
             * The raycast positions
             */
            Vector2 leftCastPosition = centerCastPosition + Vector2.left * horizontalOffset;
            // The two cast points sit horizontalOffset to either side of the center at the same
            // height.
            Vector2 rightCastPosition = centerCastPosition + Vector2.right * horizontalOffset;


            /*
             * 
             * The raycast results
             */
            RaycastHit2D leftHit = Physics2D.Raycast(leftCastPosition, Vector2.down, rayLenght, groundMask);
            // Both rays go straight down, limited to rayLenght and to groundMask layers.
            RaycastHit2D rightHit = Physics2D.Raycast(rightCastPosition, Vector2.down, rayLenght, groundMask);

            
            // Reset first, so callers get zero whenever either ray misses.
            slopeOffset = 0f;
            
            // If either ray misses, the direction stays Vector2.right.
            if(leftHit && rightHit)
            {
                // The vector from the left contact to the right contact, which runs along the
                // ground surface.
                slopePerpendicularDirection = rightHit.point - leftHit.point;
                
                // Scales the offset by height difference over threshold, and Lerp clamps the
                // factor to 1. Example: a difference of 0.2 with threshold 0.4 and OnSlopeOffset
                // 0.1 gives 0.5 × 0.1 = 0.05; any difference of 0.4 or more gives the full 0.1.
                slopeOffset = Mathf.Lerp(0, settings.OnSlopeOffset, Mathf.Abs(rightHit.point.y - leftHit.point.y) 
                    / settings.OnSlopeThreshold);


                if (debug)
                {
                    Debug.DrawLine(leftCastPosition, leftHit.point, Color.blue);
                    Debug.DrawLine(rightCastPosition, rightHit.point, Color.blue);
                    Debug.DrawRay(leftHit.point, slopePerpendicularDirection * 1.5f, Color.blue);
                }
            }
            
            // Flat ground gives (1, 0); a rising slope to the right gives a positive y component.
            return slopePerpendicularDirection.normalized;
        }
    }
}
