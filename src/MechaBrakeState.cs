/*
 * Runs the mecha's braking phase on the ground. On entry it clears vertical velocity, resets the
 * jump count, plays the brake animation and brake audio, and disables the shooter. It also spawns
 * ground dust when the brake follows a dash. Each frame Update tests exits in a fixed priority:
 * guard, fall, turn-around, walk, idle, then a buffered command. FixedUpdate refreshes the ground
 * flag and speed that those tests read, and End stops the brake audio.
 */
using Melretec.EKP;

namespace Melretec.EKP
{
    public sealed class MechaBrakeState : MechaState
    {
        public MechaBrakeState(StateMachine stateMachine, MechaController controller) : base(stateMachine, controller) { }

        public override void Start()
        {
            physics.ResetVerticalVelocity();
            controller.Stats.JumpCount = 0;
            
            controller.NewVisual.CrossFade(controller.NewVisual.Clips.BrakeHash);
            // Dust appears only when the brake follows a dash. It is placed 1.25 units ahead along
            // the facing, so a HorizontalDirection of -1 puts it 1.25 units to the left.
            if (stateMachine.PreviousState == controller.DashState)
            {
                controller.NewVisual.PlayDustGroundVFX(
                    controller.transform.position + physics.HorizontalDirection * 1.25f *
                    UnityEngine.Vector3.right, UnityEngine.Quaternion.identity);
            }

            controller.AudioHandler?.StartBrake();
            
            shooter?.Disable();

            base.Start();
        }

        public override void End()
        {
            
            controller.AudioHandler?.StopBrake();
            base.End();
        }

        public override void Update()
        {
            controller.NewVisual.UpdateHorizontalDirection();

            // Guard is tested first, so holding guard with a shield wins even over leaving the
            // ground.
            if (input.HoldingGuard && controller.Stats.ShieldAvailable)
            {
                ChangeState(controller.GuardState);
                return;
            }
            
            if (!physics.Grounded)
            {
                ChangeState(controller.FallState);
                return;
            }
            

            // A direction change is tested before horizontal input, so it goes to the turn-around
            // state rather than walking.
            if (physics.HorizontalDirectionChanged)
            {
                ChangeState(controller.TurnAroundState);
                return;
            }

            
            if (input.Direction.x != 0)
            {
                ChangeState(controller.WalkState);
                return;
            }

            // Grounded is already known true here because the fall exit returned earlier; idle
            // waits until speed reaches zero or below.
            if(physics.Speed <= 0  &&  physics.Grounded)
            {
                ChangeState(controller.IdleState);
                return;
            }

            
            // The command is only peeked here. Shoot, and any command whose guard condition fails,
            // leave the mecha braking.
            if (input.TryPeekCommand(out var command))
            {
                switch (command)
                {
                    case InputCommand.Shoot:
                        return;
                    case InputCommand.Dash when physics.CanDash:
                    {
                        ChangeState(controller.DashState, true);
                        return;
                    }
                    case InputCommand.Dodge when stats.CanDodge:
                    {
                        ChangeState(controller.DodgeState, true);
                        return;
                    }
                    case InputCommand.Jump when physics.Grounded:
                    {
                        ChangeState(controller.JumpState, true);
                        return;
                    }
                    case InputCommand.Melee:
                        ChangeState(controller.MeleeState, true);
                        return;
                }
            }
        }


        public override void FixedUpdate()
        {
            // Runs on the physics step so that Update's Grounded and Speed tests read values taken
            // from the current velocity.
            physics.CheckGround();
            physics.UpdateSpeed(physics.CurrentVelocity);
        }

        public override string ToString()
        {
            return "MechaBrakeState";
        }
    }
}
