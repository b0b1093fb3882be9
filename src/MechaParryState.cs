/*
 * Parry state holding an EnemyPosition that callers set; Start and End only defer to MechaState,
 * and it defines no Update or FixedUpdate of its own.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class MechaParryState : MechaState
    {
        public Vector2 EnemyPosition { get; set; }

        public MechaParryState(StateMachine stateMachine, MechaController controller) : base(stateMachine, controller)
        {
        }

        public override void Start()
        {
            base.Start();
        }

        public override void End()
        {
            base.End();
        }

        public override string ToString()
        {
            return "MechaParryState";
        }
    }
}
