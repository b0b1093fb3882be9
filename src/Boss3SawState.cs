/*
 * Base for saw states: gives State the saw's StateMachine and keeps the saw as controller.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public class Boss3SawState : State
    {
        protected Boss3Saw controller;

        public Boss3SawState(Boss3Saw controller) : base(controller.StateMachine)
        {
            this.controller = controller;
        }


    }
}
