/*
 * Boss throw attack. It plays the throw animation and, once 47.5% of ThrowDuration has passed,
 * launches a saw from the hand position. LateUpdate samples that position each frame, so the
 * release uses the hand point from the previous frame. When the full duration ends it goes to
 * AnticipationState for a follow-up throw or to MovingState.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using FMODUnity;
using Melretec;

namespace Melretec.EKP
{
    public class Boss3ThrowState : Boss3State
    {
        private float lerp;
        private bool thrown;

        private Vector2 throwPoint;
        /// <summary>
        /// Kept between entries; outside phase 1 it alternates which saw is thrown.
        /// </summary>
        private int count;
        private bool launchAgain;

        public Boss3ThrowState(Boss3Controller controller) : base(controller)
        {
        }

        public override void Start()
        {
            controller.Animator.CrossFade(Animator.StringToHash("Boss3@Throw"), 0);
            lerp = 0;
            thrown = false;
            launchAgain = false;
            // Phase 1 always throws Saws[0] once. In later phases the entries alternate: count 0
            // becomes 1 and sets launchAgain, throwing Saws[0] and then going to
            // AnticipationState. The next entry resets count to 0, throws Saws[1] and then goes to
            // MovingState.
            if (controller.Phase == 1)
            {
                count = 0;
            }
            else
            {
                if (count == 0)
                {
                    launchAgain = true;
                    count++;
                }
                else
                {
                    count = 0;
                }
            }

        }


        public override void Update()
        {
            base.Update();

            if (lerp > 0.475f)
            {
                if (!thrown)
                {
                    thrown = true;
                    
                    if(controller.Phase == 1)
                    {
                        // The boss facing is copied before StartMoving because MovingState.Start
                        // uses HorizontalDirection to pick the launch side.
                        controller.Saws[0].HorizontalDirection = controller.HorizontalDirection;
                        controller.Saws[0].StartMoving(throwPoint);
                    }
                    else
                    {
                        if(count == 1)
                        {
                            controller.Saws[0].HorizontalDirection = controller.HorizontalDirection;
                            controller.Saws[0].StartMoving(throwPoint);
                        }
                        else
                        {
                            controller.Saws[1].HorizontalDirection = controller.HorizontalDirection;
                            controller.Saws[1].StartMoving(throwPoint);
                        }
                    }

                }

                if (lerp >= 1)
                {
                    if (launchAgain)
                    {
                        ChangeState(controller.AnticipationState);
                        return;
                    }
                    else
                    {
                        ChangeState(controller.MovingState);
                        return;
                    }
                }
            }

            // With a ThrowDuration of 1 s, the saw leaves after about 0.475 s and the state ends
            // at 1 s.
            lerp += Time.deltaTime / controller.ThrowDuration;
        }

        public override void FixedUpdate()
        {
            controller.KeepInScreen(0.15f);
        }

        public override void LateUpdate()
        {
            base.Update();
            throwPoint = controller.SawRightAnimation.position;
            controller.KeepInScreen(0.15f);
        }

    }
}
