/*
 * Base for drill states: gives State the drill's StateMachine and keeps the drill as controller
 * for subclasses.
 */
using Melretec;
using UnityEngine;

namespace Melretec.EKP
{
    public class Boss3DrillState : State
    {
        protected Boss3Drill controller;
        public Boss3DrillState(Boss3Drill controller) : base(controller.StateMachine)
        {
            this.controller = controller;
        }

    }
}
