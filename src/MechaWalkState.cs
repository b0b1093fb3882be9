using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Grounded walking. Speed builds up to MaxSpeed (TurboSpeed while turbo) along the facing; a
    /// change of direction goes through TurnAroundState, and releasing the stick brakes after
    /// WalkTimeToBrake of walking, otherwise the mech stops at once.
    /// </summary>
    public sealed class MechaWalkState : MechaState
    {
        private float stateTimer;
        private float stepTimer;
        private bool startWalkPlaying;

        public MechaWalkState(StateMachine stateMachine, MechaController controller) : base(stateMachine, controller)
        {
        }

        public override void Start()
        {
            stateTimer = 0f;
            stepTimer = 0f;
            physics.ResetVerticalVelocity();
            controller.Stats.JumpCount = 0;

            // From a standstill the start-walk clip plays first; with speed carried in (dash, dodge,
            // turn) the walk cycle starts at once.
            startWalkPlaying = physics.Speed <= 0f;
            controller.NewVisual.CrossFade(startWalkPlaying
                ? controller.NewVisual.Clips.StartWalkHash
                : controller.NewVisual.Clips.WalkHash, 0);

            // Enabled again after WalkTimeToShoot.
            shooter?.Disable();

            base.Start();
        }

        public override void Update()
        {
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

            // Idle only follows input while lock is held, so turning is detected here.
            physics.UpdateHorizontalDirection();
            if (input.Direction.x != 0f && physics.HorizontalDirectionChanged)
            {
                ChangeState(controller.TurnAroundState);
                return;
            }

            controller.NewVisual.UpdateHorizontalDirection();

            if (input.TryPeekCommand(out var command))
            {
                switch (command)
                {
                    case InputCommand.Dash when physics.CanDash:
                        ChangeState(controller.DashState, Dequeue);
                        return;
                    case InputCommand.Dodge when stats.CanDodge:
                        ChangeState(controller.DodgeState, Dequeue);
                        return;
                    case InputCommand.Jump when physics.Grounded:
                        ChangeState(controller.JumpState, Dequeue);
                        return;
                    case InputCommand.Melee:
                        ChangeState(controller.MeleeState, Dequeue);
                        return;
                }
            }

            // Lock stands the mech still to aim, as in Idle.
            if (input.HoldingLock)
            {
                ChangeState(controller.IdleState);
                return;
            }

            if (input.Direction.x == 0f)
            {
                ChangeState(stateTimer >= controller.NewSettings.WalkTimeToBrake
                    ? controller.BrakeState
                    : (MechaState)controller.IdleState);
                return;
            }

            if (physics.IsWalkingTowardsWall(input.Direction.x))
            {
                ChangeState(controller.IdleState);
                return;
            }

            // Turbo comes from holding dash at the end of a dash and lasts while dash is held.
            if (physics.Turbo && !input.HoldingDash)
            {
                physics.Turbo = false;
            }

            if (stateTimer >= controller.NewSettings.WalkTimeToShoot)
            {
                shooter?.Enable();
            }

            if (startWalkPlaying && stateTimer >= controller.NewVisual.Clips.StartWalkLength)
            {
                startWalkPlaying = false;
                controller.NewVisual.CrossFade(controller.NewVisual.Clips.WalkHash, 0);
            }

            // One footstep sound per walk cycle.
            stepTimer -= Time.deltaTime;
            if (stepTimer <= 0f && controller.NewVisual.Clips.WalkLength > 0f)
            {
                stepTimer = controller.NewVisual.Clips.WalkLength;
                controller.AudioHandler?.PlayFootSteps();
            }

            stateTimer += Time.deltaTime;
        }

        public override void FixedUpdate()
        {
            physics.CheckGround();
            physics.CheckWall();

            if (physics.Turbo)
            {
                physics.UpdateSpeedWithTurbo(physics.CurrentVelocity);
            }
            else
            {
                physics.UpdateSpeed(physics.CurrentVelocity);
            }
        }

        public override string ToString()
        {
            return "MechaWalkState";
        }
    }
}
