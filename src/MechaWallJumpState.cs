using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Jump off a wall. The mech turns away from the wall, gets the JumpHeight impulse on the first
    /// physics step (gravity off, as in JumpState) and is pushed away at MaxSpeed until it is
    /// WallJumpMinDisplacement from where it left; only then does input steer. Air jump, melee and
    /// wall checks each wait for their WallJump timer. JumpCount is left unchanged.
    /// </summary>
    public sealed class MechaWallJumpState : MechaState
    {
        private float stateTimer;
        private float force;
        private bool forceApplied;
        private float awayDirection;
        private float startX;
        private bool pushing;

        public MechaWallJumpState(StateMachine stateMachine, MechaController controller) : base(stateMachine,
            controller)
        {
        }

        public override void Start()
        {
            stateTimer = 0f;
            forceApplied = false;
            physics.CoyoteTimer = 0;
            physics.GroundedGraceTimer = 0;

            // From Fall, within the wall coyote time, the mech may already face away from the wall;
            // the wall rays only hit while it faces the wall.
            awayDirection = physics.IsTouchingWall ? -physics.HorizontalDirection : physics.HorizontalDirection;
            physics.HorizontalDirection = awayDirection;
            physics.PreviousHorizontalDirection = awayDirection;
            controller.NewVisual.UpdateHorizontalDirection();

            startX = physics.Position.x;
            pushing = true;
            physics.Speed = controller.NewSettings.MaxSpeed;

            physics.GravityScale = controller.NewSettings.GravityScale;
            force = physics.CalculateJumpForce(controller.NewSettings.JumpHeight);
            physics.GravityScale = 0;
            physics.ResetVerticalVelocity();

            shooter?.Enable();
            controller.NewVisual.CrossFade(controller.NewVisual.Clips.WallJumpHash, 0);
            controller.AudioHandler?.StartJump();

            base.Start();
        }

        public override void End()
        {
            controller.AudioHandler?.StopJump(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            base.End();
        }

        public override void Update()
        {
            pushing = pushing && Mathf.Abs(physics.Position.x - startX) < controller.NewSettings.WallJumpMinDisplacement;
            if (!pushing)
            {
                physics.UpdateHorizontalDirection();
                if (physics.HorizontalDirectionChanged)
                {
                    physics.Speed = 0f;
                }

                controller.NewVisual.UpdateHorizontalDirection();
            }

            if (input.HoldingGuard && controller.Stats.ShieldAvailable)
            {
                ChangeState(controller.GuardState);
                return;
            }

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
                    case InputCommand.Jump when stateTimer >= controller.NewSettings.WallJumpTimeToJump &&
                                                controller.Stats.JumpCount <= controller.NewSettings.MaxJumps:
                        ChangeState(controller.JumpState, Dequeue);
                        return;
                    case InputCommand.Melee when stateTimer >= controller.NewSettings.WallJumpTimeToMelee:
                        ChangeState(controller.MeleeState, Dequeue);
                        return;
                }
            }

            if (physics.Grounded)
            {
                ChangeState(controller.LandState);
                return;
            }

            // Same wall grab as JumpState, once WallJumpTimeToCheckWall has passed.
            if (physics.IsTouchingWallFull && stateTimer >= controller.NewSettings.WallJumpTimeToCheckWall &&
                (input.Direction.x.Equals(physics.WallTouchingDirection) || input.Direction.y > 0f))
            {
                ChangeState(physics.CurrentVelocity.y > 0f || input.Direction.y > .25f
                    ? controller.WallClimbState
                    : (MechaState)controller.WallSlideState);
                return;
            }

            // Past the top of the jump the fall takes over.
            if (forceApplied && physics.CurrentVelocity.y < 0f)
            {
                ChangeState(controller.FallState);
                return;
            }

            stateTimer += Time.deltaTime;
            controller.AudioHandler?.ChangeJumpParameters(stateTimer, controller.Stats.JumpCount);
        }

        public override void FixedUpdate()
        {
            if (!forceApplied)
            {
                physics.CurrentVelocity = new Vector2(awayDirection * physics.Speed, 0f);
                physics.AddForce(Vector2.up * force, ForceMode2D.Impulse);
                forceApplied = true;
                return;
            }

            physics.GravityScale = controller.NewSettings.GravityScale;
            physics.CheckCeiling();

            // Variable height as in JumpState: releasing jump after 0.1 s adds extra gravity.
            if (stateTimer > .1f && !input.HoldingJump)
            {
                physics.AddForce(Vector2.up * (physics.GravityScaled * physics.Mass), ForceMode2D.Force);
            }

            if (physics.CurrentVelocity.y < 0f)
            {
                physics.CheckGround();
            }

            physics.CheckWall();

            Vector2 velocity = physics.CurrentVelocity;
            if (pushing)
            {
                velocity.x = awayDirection * physics.Speed;
                physics.CurrentVelocity = velocity;
            }
            else
            {
                physics.UpdateSpeed(velocity);
            }
        }

        public override string ToString()
        {
            return "MechaWallJumpState";
        }
    }
}
