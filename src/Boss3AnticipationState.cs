/*
 * Boss state that plays the anticipation animation while a progress value climbs from 0 to 1 over
 * the controller's AnticipationDuration. At 0.75 it spawns a pooled shine effect once and plays
 * its FMOD one-shot, then keeps the effect pinned to the controller's anticipation point on each
 * physics and late update. At 1 it goes to the battle-cry state if a phase change is pending, and
 * to the throw state otherwise.
 */
using FMODUnity;
using UnityEngine;
namespace Melretec.EKP
{
    public class Boss3AnticipationState : Boss3State
    {
        private float lerp;

        private Vector3 anticipationVFXPosition;
        private bool anticipationVFXShowed;
        private GameObject vfxGameObject;
        public Boss3AnticipationState(Boss3Controller controller) : base(controller)
        {
            
        }

        public override void Start()
        {
            controller.Animator.CrossFade(Animator.StringToHash("Boss3@Anticipation"), 0);
            // Reset on every Start so the state can be entered again.
            lerp = 0f;
            
            anticipationVFXShowed = false;
        }

        public override void Update()
        {
            base.Update();

            if (lerp >= 0.75f && !anticipationVFXShowed)
            {
                anticipationVFXShowed = true;
                // Spawns at the point captured by the last LateUpdate; FixedUpdate and LateUpdate
                // then keep it following that point.
                vfxGameObject = ObjectPoolerManager.Spawn("CommonAnticipationShine", anticipationVFXPosition, Quaternion.identity);
                vfxGameObject.transform.localScale = Vector3.one * 1.5f;
                RuntimeManager.PlayOneShot(controller.shineAnticipationFmodEvent);
            }

            if (lerp >= 1)
            {
                if (controller.ShouldChangePhase)
                {
                    ChangeState(controller.BattleCryState);
                    return;
                }
                ChangeState(controller.ThrowState);
                return;
            }

            // Advanced after the checks, so reaching 1 is acted on in the next frame; a 2 s
            // duration at 60 fps takes about 120 frames.
            lerp += Time.deltaTime / controller.AnticipationDuration;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            controller.KeepInScreen(0.15f);

            if (anticipationVFXShowed)
            {
                vfxGameObject.transform.position = anticipationVFXPosition;
            }
        }

        public override void LateUpdate()
        {
            base.LateUpdate();
            controller.KeepInScreen(0.15f);

            anticipationVFXPosition = controller.AnticpacionVFXPoint.position;
            if (anticipationVFXShowed)
            {
                vfxGameObject.transform.position = anticipationVFXPosition;
            }
        }
    }

}
