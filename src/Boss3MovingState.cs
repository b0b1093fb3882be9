/*
 * Roaming state that glides the boss between random points inside the camera view and pauses two
 * seconds at each one. Start picks the first target and a speed for the phase. LateUpdate calls
 * UpdatePosition once a frame, which refreshes the view bounds, eases along the current leg, keeps
 * the target inside margins and turns the boss toward the mecha. Update only watches for a phase
 * change, which sends it to AttractSawsState.
 */
using FMODUnity;
using Melretec;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace Melretec.EKP
{
    public class Boss3MovingState : Boss3State
    {
        private float waypointLerp = 0;
        private float waitInPlaceLerp = 0;
        private Vector3 startPosition;
        private Vector3 endPosition;
        private float speed;

        public Boss3MovingState(Boss3Controller controller) : base(controller)
        {
        }

        public override void Start()
        {
            base.Start();
            controller.CalculateBoundaries();
            controller.SawRightAnimation.gameObject.SetActive(false);
            startPosition = controller.transform.position;
            endPosition = GetRandomPointInViewportBoundaries();
            controller.Animator.CrossFade(Animator.StringToHash("Boss3@Idle"), 0);
            // Phases 1, 2 and 3 give speeds 4, 7 and 20; any other phase leaves speed at its
            // previous value.
            switch (controller.Phase)
            {
                case 1: speed = 4; break;
                case 2: speed = 7; break;
                case 3: speed = 20; break;
            }
            waypointLerp = 0;
        }

        private Vector2 GetRandomPointInViewportBoundaries()
        {
            // Point B serves as the low bound and point A as the high bound. The insets are 5
            // units on each side horizontally, 3 at the bottom and 6 at the top.
            float randomX = Random.Range(controller.ViewportWorldBoundariePointB.x + 5, controller.ViewportWorldBoundariePointA.x - 5);
            float randomY = Random.Range(controller.ViewportWorldBoundariePointB.y + 3, controller.ViewportWorldBoundariePointA.y - 6);
            return new Vector2(randomX, randomY);
        }

        public override void Update()
        {
            base.Update();

            if (controller.ShouldChangePhase)
            {
                ChangeState(controller.AttractSawsState);
            }
        }

        public override void LateUpdate()
        {
            base.LateUpdate();
            UpdatePosition();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // The position advances in LateUpdate alone, once a frame.
        }

        private void UpdatePosition()
        {
            controller.CalculateBoundaries();

            float distance = Vector2.Distance(startPosition, endPosition);
            // Progress grows at speed/distance per second, so a leg takes distance/speed seconds:
            // 14 units at speed 7 takes 2 s.
            waypointLerp += Time.deltaTime / (distance / speed);
            waypointLerp = Mathf.Clamp01(waypointLerp);

            // The target is pulled inside the current view with margins of 4 sideways, 2 below and
            // 8 above, then held to x 8–42 and y at most 5. Easing toward that point over about
            // 0.25 s lets the target follow a moving camera without jumping.
            Vector3 updatedEndPosition = endPosition;
            updatedEndPosition.x = Mathf.Clamp(endPosition.x, controller.ViewportWorldBoundariePointB.x + 4, controller.ViewportWorldBoundariePointA.x - 4);
            updatedEndPosition.y = Mathf.Clamp(endPosition.y, controller.ViewportWorldBoundariePointB.y + 2, controller.ViewportWorldBoundariePointA.y - 8);

            //HARDCODED
            if (updatedEndPosition.x < 8)
            {
                updatedEndPosition.x = 8;
            }
            else if (updatedEndPosition.x > 42)
            {
                updatedEndPosition.x = 42;
            }
            if (updatedEndPosition.y > 5) updatedEndPosition.y = 5;

            endPosition = Vector2.Lerp(endPosition, updatedEndPosition, Time.deltaTime / 0.25f);

            controller.transform.position = Vector3.Lerp(startPosition, endPosition, EaseInOutQuad(waypointLerp));

            // After arrival, waitInPlaceLerp counts two seconds and then a new leg starts from
            // here. Up to ten random picks look for a point at least 5 units away, and the last
            // pick is kept even if it is closer.
            if (waypointLerp >= 1)
            {
                waitInPlaceLerp += Time.deltaTime / 2f;
                if (waitInPlaceLerp >= 1)
                {
                    startPosition = endPosition;
                    int tries = 0;
                    distance = 0;
                    while (distance < 5 && tries < 10)
                    {
                        endPosition = GetRandomPointInViewportBoundaries();
                        distance = Vector2.Distance(startPosition, endPosition);
                        tries++;
                    }
                    waypointLerp = 0;
                    waitInPlaceLerp = 0;
                }
            }
            else
            {
                waitInPlaceLerp = 0;
            }


            // TurnAround plays only when the facing actually flips, not every frame.
            if (MechaController.Instance.transform.position.x < controller.transform.position.x)
            {
                if (controller.HorizontalDirection != -1) controller.Animator.CrossFade(Animator.StringToHash("Boss3@TurnAround"), 0);
                controller.SetHorizontalDirection(-1);
            }
            else
            {
                if (controller.HorizontalDirection != 1) controller.Animator.CrossFade(Animator.StringToHash("Boss3@TurnAround"), 0);
                controller.SetHorizontalDirection(1);
            }
        }

        /// <summary>
        /// Quadratic ease-in-out mapping 0..1 to 0..1: 0.25 gives 0.125, 0.5 gives 0.5 and 0.75
        /// gives 0.875.
        /// </summary>
        private float EaseInOutQuad(float x)
        {
            return x < 0.5 ? 2 * x * x : 1 - Mathf.Pow(-2 * x + 2, 2) / 2;
        }

    }
}
