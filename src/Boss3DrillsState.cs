/*
 * Boss attack that opens the drill bay, fires drills one per second and closes before handing
 * control to WaitingState. Update runs three timers in order: lerpOpen over 0.25 s, lerpExecution
 * over 1 s per shot and lerpClose over 0.25 s. count indexes controller.Drills, so the list must
 * hold at least maxCount entries. FixedUpdate and LateUpdate keep the boss inside the screen
 * margin.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using FMODUnity;
using Melretec;

namespace Melretec.EKP
{
    public class Boss3DrillsState : Boss3State
    {
        private float lerpOpen, lerpExecution, lerpClose;
        private int count;
        /// <summary>
        /// Start raises this to 6 when Phase exceeds 2, and nothing sets it back to 3.
        /// </summary>
        private int maxCount = 3;

        public Boss3DrillsState(Boss3Controller controller) : base(controller)
        {
        }

        public override void Start()
        {
            lerpOpen = 0;
            lerpExecution = 0;
            lerpClose = 0;
            controller.Animator.CrossFade(Animator.StringToHash("Boss3@DrillsOpen"), 0);
            if (controller.Phase > 2) maxCount = 6;
            count = 0;
        }

        public override void Update()
        {
            base.Update();
            if (lerpOpen >= 1)
            {
                if (lerpExecution >= 1)
                {
                    // With maxCount 3, drill 0 fires when opening ends and drills 1 and 2 follow a
                    // second apart. Once count is 2 this branch starts closing, so exactly
                    // maxCount drills are ejected.
                    if (count >= maxCount - 1)
                    {
                        if (lerpClose >= 1)
                        {
                            ChangeState(controller.WaitingState);
                            return;
                        }
                        lerpClose += Time.deltaTime / 0.25f;
                        return;

                    }

                    count++;
                    Eject();
                    lerpExecution = 0;

                    // The close animation starts with the last shot so it plays during the final
                    // second.
                    if (count == maxCount - 1)
                    {
                        controller.Animator.CrossFade(Animator.StringToHash("Boss3@DrillsClose"), 0);
                    }
                }
                lerpExecution += Time.deltaTime / 1f;
                return;
            }

            lerpOpen += Time.deltaTime / 0.25f;
            if (lerpOpen >= 1)
            {
                Eject();
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            controller.KeepInScreen(0.15f);
        }

        public override void LateUpdate()
        {
            base.LateUpdate();
            controller.KeepInScreen(0.15f);
        }

        private void Eject()
        {
            // (count + 2) % 2 equals count % 2. Odd counts use DrillPoint1 and pass true, even
            // counts use DrillPoint2 and pass false, so shots alternate sides.
            controller.Drills[count].Eject((count + 2) % 2 != 0 ? controller.DrillPoint1.position : controller.DrillPoint2.position, (count + 2) % 2 != 0);
        }
    }

}
