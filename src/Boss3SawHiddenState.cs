/*
 * Parks the saw out of play: it lifts the saw 1000 units, hides the sprite and disables physics,
 * hurtbox and hitbox. Each entry adds another 1000, and MovingState.Start puts the position back.
 */
using FMODUnity;
using Melretec;
using UnityEngine;

namespace Melretec.EKP
{
    public class Boss3SawHiddenState : Boss3SawState
    {

        public Boss3SawHiddenState(Boss3Saw controller) : base(controller)
        {
        }

        public override void Start()
        {
            base.Start();
            controller.transform.position += Vector3.up * 1000;
            controller.SpriteRenderer.gameObject.SetActive(false);
            controller.Rigidbody.isKinematic = true;
            controller.PhysicsCollider.enabled = false;
            controller.Hurtbox.gameObject.SetActive(false);
            controller.HitBox.Deactivate();
        }
    }

}
