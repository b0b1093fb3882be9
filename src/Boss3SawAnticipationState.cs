/*
 * Wind-up before a throw. The saw becomes kinematic with its collider off and its angle and scale
 * reset. Each physics step then spins it, with angular speed ramping from 0 to 400 degrees per
 * second over half a second, turning against HorizontalDirection.
 */
using FMODUnity;
using Melretec;
using UnityEngine;

namespace Melretec.EKP
{
    public class Boss3SawAnticipationState : Boss3SawState
    {
        private float lerpAngle;

        public Boss3SawAnticipationState(Boss3Saw controller) : base(controller)
        {
        }

        public override void Start()
        {
            base.Start();
            controller.Rigidbody.isKinematic = true;
            controller.PhysicsCollider.enabled = false;
            controller.Angle = 0;
            lerpAngle = 0;
            controller.transform.localScale = Vector3.one;
        }

        public override void FixedUpdate()
        {
            lerpAngle += Time.deltaTime / 0.5f;
            lerpAngle = Mathf.Clamp01(lerpAngle);
            controller.Angle += Mathf.Lerp(0, 400, lerpAngle) * Time.deltaTime * -controller.HorizontalDirection;
            controller.transform.rotation = Quaternion.Euler(0, 0, controller.Angle);
        }
    }
}
