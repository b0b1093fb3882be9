/*
 * Base for boss states: gives State the controller's StateMachine and keeps the controller for
 * subclasses.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Melretec.EKP
{
    public class Boss3State : State
    {
        protected Boss3Controller controller;

        public Boss3State(Boss3Controller controller) : base(controller.StateMachine)
        {
            this.controller = controller;
        }
    }
}
