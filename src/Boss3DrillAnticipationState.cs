/*
 * Makes the drill pull back half a unit against its facing over 0.15 seconds, with a shine effect
 * and sound, before handing over to the attack state.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public class Boss3DrillAnticipationState : Boss3DrillState
    {
        private float lerp;

        private Vector3 startPosition;

        public Boss3DrillAnticipationState(Boss3Drill controller) : base(controller)
        {
        }

        public override void Start()
        {
            lerp = 0f;
            startPosition = controller.transform.position;
            controller.SpritesTrail.Play();

            GameObject vfx = ObjectPoolerManager.Spawn("CommonAnticipationShine", startPosition, Quaternion.identity);
            vfx.transform.localScale = Vector3.one;
            AudioManager.PlayAudio(controller.AnticipationEvent);
        }

        public override void Update()
        {
            base.Update();

            if (lerp >= 1f)
            {   
                controller.StateMachine.ChangeState(controller.AttackState);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // lerp is not clamped here. Vector3.Lerp clamps its factor, so the drill simply holds
            // the pulled-back position until Update switches state.
            lerp += Time.deltaTime / 0.15f;

            controller.transform.position = Vector3.Lerp(startPosition, startPosition - controller.transform.right * 0.5f, lerp);
        }
    }
}
