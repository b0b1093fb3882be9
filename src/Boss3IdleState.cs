/*
 * Opening idle state. On entry it starts a coroutine on the controller that waits one second and
 * then begins the opening dialogue. It never changes state itself.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using FMODUnity;
using Melretec;

namespace Melretec.EKP
{
    public class Boss3IdleState : Boss3State
    {
        public Boss3IdleState(Boss3Controller controller) : base(controller)
        {
        }

        public override void Start()
        {
            base.Start();
            controller.StartCoroutine(DialogueEnumerator());
        }

        private IEnumerator DialogueEnumerator()
        {
            yield return new WaitForSeconds(1);
            controller.StartDialogueNpc.StartDialogue();
        }
    }
}
