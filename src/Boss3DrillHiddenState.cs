/*
 * Parks the drill out of play: it is moved 1000 units up, its sprite, trail, collider and hit box
 * are switched off, and its body is made kinematic.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public class Boss3DrillHiddenState : Boss3DrillState
    {
        public Boss3DrillHiddenState(Boss3Drill controller) : base(controller)
        {
        }

        public override void Start()
        {
            base.Start();

            controller.SpritesTrail.Stop();
            controller.transform.position = controller.transform.position + Vector3.up * 1000f;
            
            controller.SpriteRenderer.gameObject.SetActive(false);
            controller.Rigidbody.isKinematic = true;
            controller.PhysicsCollider.enabled = false;

            controller.HitBox.Deactivate();
        }
    }
}
