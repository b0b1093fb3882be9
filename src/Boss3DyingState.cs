/*
 * Boss defeat sequence. On entry it tells both saws, every drill and the player's mecha that the
 * boss died, plays the dying animation and particles, and switches the game to Cutscene. A
 * coroutine run on the controller waits one second and then starts the closing dialogue.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using FMODUnity;
using Melretec;

namespace Melretec.EKP
{
    public class Boss3DyingState : Boss3State
    {
        public Boss3DyingState(Boss3Controller controller) : base(controller)
        {
        }

        public override void Start()
        {
            base.Start();
            // Indexes 0 and 1 are read directly, so Saws must hold at least two entries.
            controller.Saws[0].OnBossDie();
            controller.Saws[1].OnBossDie();
            for (int i = 0; i < controller.Drills.Count; i++) controller.Drills[i].OnBossDie();
            MechaController.Instance.OnBossDie();
            controller.Animator.CrossFade(Animator.StringToHash("Boss3@Dying"), 0);
            controller.DyingParticleSystem.Play();
            controller.GameStateSetter.SetGameState(GameState.Cutscene);
            controller.StartCoroutine(DialogueEnumerator());
        }

        private IEnumerator DialogueEnumerator()
        {
            yield return new WaitForSeconds(1);
            controller.EndDialogueNpc.StartDialogue();
        }
    }
}
