/*
 * Pause between boss attacks that also picks the next attack. Start sets a wait that depends on
 * the phase. Update counts it down and then chooses the next state from the phase and
 * StateMachine.PreviousState. FixedUpdate keeps the boss on screen and turned toward the mecha.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using FMODUnity;
using Melretec;

namespace Melretec.EKP
{
    public class Boss3WaitingState : Boss3State
    {
        float lerp;
        float duration;
        public Boss3WaitingState(Boss3Controller controller) : base(controller)
        {
        }

        public override void Start()
        {
            controller.Animator.CrossFade(Animator.StringToHash("Boss3@Idle"), 0);
            
            lerp = 0;

            // Waits are 2 s, 0.75 s and 0.5 s for phases 1–3; any other phase keeps the previous
            // duration.
            switch (controller.Phase)
            {
                default:
                    break;
                case 1:
                    duration = 2f;
                    break;
                case 2:
                    duration = 0.75f;
                    break;
                case 3:
                    duration = 0.5f;
                    break;
            }
        }

        public override void Update()
        {
            base.Update();
            if (lerp >= 1)
            {
                // A pending phase change wins over every other choice.
                if (controller.ShouldChangePhase)
                {
                    ChangeState(controller.BattleCryState);
                    return;
                }
                switch (controller.Phase)
                {
                    // A phase outside 1–3 picks nothing and returns, so the state keeps waiting
                    // and checks again each frame.
                    default:
                        break;
                    // Phase 1 dashes after moving or attracting saws, and otherwise goes to
                    // AnticipationState.
                    case 1:
                        if (controller.StateMachine.PreviousState == controller.MovingState || controller.StateMachine.PreviousState == controller.AttractSawsState)
                        {
                            ChangeState(controller.DashState);
                        }
                        else
                        {
                            ChangeState(controller.AnticipationState);
                        }
                        break;
                    // Phases 2 and 3 share one table: dash after AttractSawsState, drills after
                    // BattleCryState, anticipation otherwise. Because DrillsState returns here, a
                    // phase change runs BattleCry, Waiting, Drills, Waiting and then Anticipation.
                    case 2:
                        if (controller.StateMachine.PreviousState == controller.AttractSawsState)
                        {
                            ChangeState(controller.DashState);
                        }
                        else if(controller.StateMachine.PreviousState == controller.BattleCryState)
                        {
                            ChangeState(controller.DrillsState);
                        }
                        else
                        {
                            ChangeState(controller.AnticipationState);
                        }
                        break;
                    case 3:
                        if (controller.StateMachine.PreviousState == controller.AttractSawsState)
                        {
                            ChangeState(controller.DashState);
                        }
                        else if (controller.StateMachine.PreviousState == controller.BattleCryState)
                        {
                            ChangeState(controller.DrillsState);
                        }
                        else
                        {
                            ChangeState(controller.AnticipationState);
                        }
                        break;
                }
                return;
            }

            lerp += Time.deltaTime / duration;

        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            controller.KeepInScreen(0.15f);
            // The boss faces the mecha each physics step, and TurnAround plays only when the
            // facing flips.
            if (MechaController.Instance.transform.position.x < controller.transform.position.x)
            {
                if(controller.HorizontalDirection != -1) controller.Animator.CrossFade(Animator.StringToHash("Boss3@TurnAround"), 0);
                controller.SetHorizontalDirection(-1);
            }
            else
            {
                if(controller.HorizontalDirection != 1) controller.Animator.CrossFade(Animator.StringToHash("Boss3@TurnAround"), 0);
                controller.SetHorizontalDirection(1);
            }
        }

        public override void LateUpdate()
        {
            base.LateUpdate();
            controller.KeepInScreen(0.15f);
        }
    }
}
