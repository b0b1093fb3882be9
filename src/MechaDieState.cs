/*
 * Enters the mecha's death state. It halts gravity, velocity and speed, resets the jump count,
 * plays the death animation and sound, stops blinking and disables the shooter.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class MechaDieState : MechaState
    {
        private float _stateTime;

        public MechaDieState(StateMachine stateMachine, MechaController controller) : base(stateMachine, controller) { }

        public override void Start()
        {
            physics.GravityScale = 0;
            physics.ResetVelocity();
            controller.Stats.JumpCount = 0;
            physics.Speed = 0;
            // Holds the time when the death clip ends; for example, Time.time 10 with a clip
            // length of 2 gives 12.
            _stateTime = Time.time + controller.NewVisual.Clips.DieLength;

            controller.NewVisual?.CrossFade(controller.NewVisual.Clips.DieHash);
            
            controller.NewVisual?.StopBlink();
            shooter?.Disable();

            base.Start();
            controller.AudioHandler.PlayDeath();
        }


        /// <summary>
        /// Empty, so this state makes no transitions on its own.
        /// </summary>
        public override void Update()
        {
        }

        public override string ToString() { return "MechaDieState"; }
    }
}
