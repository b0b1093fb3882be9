/*
 * Boss state that pulls whichever of the two saws were moving toward the controller's attraction
 * point, then hides them and plays an end animation before leaving. Travel time scales with the
 * nearer moving saw's distance, at 0.5 s per 10 units. Once the pull completes, a separate 0.25 s
 * timer runs, after which the boss goes to battle cry if a phase change is pending and to waiting
 * otherwise. End hides the pulled saws and clears ShouldPlayBattleCry.
 */
using UnityEngine;

namespace Melretec.EKP
{

    public class Boss3AttractSawsState : Boss3State
    {
        private float lerp;
        private float lerpEnd;
        private float duration;

        private Vector2 saw1Position;
        private Vector2 saw2Position;

        private bool wasSaw1Moving;
        private bool wasSaw2Moving;

        public bool ShouldPlayBattleCry { get; set; }

        public Boss3AttractSawsState(Boss3Controller controller) : base(controller)
        {

        }

        public override void Start()
        {
            duration = 0.5f;
            wasSaw1Moving = controller.Saws[0].IsMoving();
            wasSaw2Moving = controller.Saws[1].IsMoving();
            // Defaults to 10, so the duration stays 0.5 s when neither saw is moving.
            var distance = 10f;
            

            controller.Animator.CrossFade(Animator.StringToHash("Boss3@AttractSawsStart"), 0);
            lerpEnd = lerp = 0f;
            
            if (wasSaw1Moving)
            {
                controller.Saws[0].Attract();
                saw1Position = controller.Saws[0].transform.position;
                distance = Vector2.Distance(controller.AttractionPoint.position, saw1Position);
            }

            if (wasSaw2Moving)
            {
                controller.Saws[1].Attract();
                saw2Position = controller.Saws[1].transform.position;
                var newDistance = Vector2.Distance(controller.AttractionPoint.position, saw2Position);
                // The nearer saw sets the duration; both saws share one lerp, so they arrive
                // together and the farther one moves faster.
                if (newDistance < distance)
                {
                    distance = newDistance;
                }
            }

            // Example: a nearest saw 4 units away gives 0.5 × 4 / 10 = 0.2 s. A distance of 0
            // makes the duration 0, so the next step divides to infinity and the clamp jumps lerp
            // to 1.
            duration *= distance / 10f;
        }

        public override void End()
        {
            base.End();
            ShouldPlayBattleCry = false;
            // A hit that leaves before arrival must not leave a pulled saw in mid-air.
            if (wasSaw1Moving) controller.Saws[0].Hide();
            if (wasSaw2Moving) controller.Saws[1].Hide();
        }

        public override void Update()
        {
            base.Update();

            if (wasSaw1Moving)
            {
                // Easing by lerp squared: halfway through the time, the saw has covered a quarter
                // of the way.
                controller.Saws[0].transform.position =
                    Vector3.Lerp(saw1Position, controller.AttractionPoint.position, Mathf.Clamp01(lerp * lerp));
            }

            if (wasSaw2Moving)
            {
                controller.Saws[1].transform.position =
                    Vector3.Lerp(saw2Position, controller.AttractionPoint.position, Mathf.Clamp01(lerp * lerp));
            }

            if (lerp >= 1)
            {
                if (lerpEnd >= 1)
                {
                    if (controller.ShouldChangePhase)
                    {
                        ChangeState(controller.BattleCryState);
                        return;
                    }
                    ChangeState(controller.WaitingState);
                    return;
                }

                // Counts only after lerp reached 1 on an earlier frame, giving the end animation
                // 0.25 s before the state changes.
                lerpEnd += Time.deltaTime / 0.25f;
            }
            
            lerp += Time.deltaTime / duration;
            lerp = Mathf.Clamp01(lerp);

            // Checked again after advancing, so the saws hide and the end animation starts in the
            // same frame the pull completes.
            if (lerp >= 1)
            {
                if (wasSaw1Moving)
                {
                    controller.Saws[0].Hide();
                }

                if (wasSaw2Moving)
                {
                    controller.Saws[1].Hide();
                }
                
                controller.Animator.CrossFade(Animator.StringToHash("Boss3@AttractSawsEnd"), 0);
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
    }

}
