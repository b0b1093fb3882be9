/*
 * Recall state entered through Boss3Saw.Attract. It turns off the hitbox, hurtbox and physics
 * collider and makes the body kinematic, and it sets no position or velocity itself.
 */
using FMODUnity;
using Melretec;
using UnityEngine;
using UnityEngine.Events;

namespace Melretec.EKP
{
    public class Boss3SawComingBackState : Boss3SawState
    {
        public Boss3SawComingBackState(Boss3Saw controller) : base(controller)
        {
        }

        public override void Start()
        {
            base.Start();
            controller.HitBox.Deactivate();
            controller.Rigidbody.isKinematic = true;
            controller.PhysicsCollider.enabled = false;
            controller.Hurtbox.gameObject.SetActive(false);
        }

    }
}
