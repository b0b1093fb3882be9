/*
 * Turns the object's horizontal movement into a signed direction value for interactions. In
 * Transform mode FixedUpdate measures x speed from the position change between physics steps, and
 * in Rigidbody mode GetDirection reads the Rigidbody2D x velocity instead. Start must record the
 * first position before any FixedUpdate measurement.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class AirWobbleInteractor: MonoBehaviour
    {
        [Tooltip("if set to transform will calculate based in the direction since the last position. \nif set to Rigidbody Rigidbody.velocity will be used.")]
        [SerializeField] private Type directionType;
        
        [Tooltip("will be used to remap the max speed to the max interaction force.")]
        [SerializeField] private float maxSpeed; 
        
        private Vector3 _lastPosition;
        [SerializeField] private float _speed; 
        
        [SerializeField]private float direction;

        private enum Type
        {
            Transform,
            Rigidbody    
        }
        
        void Start()
        {
            _lastPosition = transform.position;
        }
        
        void FixedUpdate()
        {
            // In Rigidbody mode nothing is tracked here, because GetDirection reads the velocity
            // directly.
            if(directionType != Type.Transform) return;
            // When the object has not moved, the early return keeps the previous _speed value.
            if(_lastPosition == transform.position) return;
            
            // Example: moving 0.1 in x with a fixedDeltaTime of 0.02 gives a speed of 5.
            _speed = (this.transform.position - _lastPosition).x/Time.fixedDeltaTime;
            _lastPosition = transform.position;
        }

        public float GetDirection()
        {
            // Both branches remap from -maxSpeed..maxSpeed to -1..1 and then clamp, so the result
            // stays within -1..1 even above maxSpeed. The Rigidbody branch needs a Rigidbody2D on
            // the same object.
            if (directionType == Type.Rigidbody)
            {
                direction = MathHelper.Remap(GetComponent<Rigidbody2D>().velocity.x, -maxSpeed, maxSpeed, -1, 1);
                direction = Mathf.Clamp(direction, -1, 1);
                return direction;
            }
            direction = MathHelper.Remap(_speed, -maxSpeed, maxSpeed, -1, 1);
            direction = Mathf.Clamp(direction, -1, 1);
            return direction;
        }
    }
}
