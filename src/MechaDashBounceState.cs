/*
 * Drives a short hop after a dash. The mecha is pushed sideways and upward once, then falls under
 * gravity until another action or the fall state takes over. Start derives a forward speed and a
 * jump impulse from the settings. It then zeroes gravity, velocity and speed and starts the
 * damage-freeze coroutine. The first FixedUpdate applies the motion and sets forceApplied. Update
 * ignores input until a minimum time has passed, and hands off to falling once the mecha descends
 * after the impulse.
 */
namespace Melretec.EKP
{
    public sealed class MechaDashBounceState : MechaState
    {
        /// <summary>
        /// Seconds since Start, accumulated in Update; it gates input and feeds the jump audio
        /// parameters.
        /// </summary>
        private float stateTimer;

        private float jumpForce;
        private float forwardSpeed;
        /// <summary>
        /// Set by the first FixedUpdate after Start, so the launch happens exactly once per entry.
        /// </summary>
        private bool forceApplied;
        public MechaDashBounceState(StateMachine stateMachine, MechaController controller) : base(stateMachine,
            controller) { }

        public override void Start()
        {
            stateTimer = 0;
            forceApplied = false;

            // Spreads the bounce distance over the clip's duration; for example, a displacement of
            // 3 over a 0.5 length gives 6 units per second.
            forwardSpeed = controller.NewSettings.DashBounceDisplacement /
                           controller.NewVisual.Clips.DashBounceLength;
            // The configured gravity scale is put in place before the jump force is computed, and
            // only afterwards set to zero.
            physics.GravityScale = controller.NewSettings.GravityScale;
            jumpForce = physics.CalculateJumpForce(controller.NewSettings.DashBounceHeight);

            // Gravity stays zero and motion stays cleared until the first FixedUpdate launches the
            // mecha; a later step restores gravity.
            physics.GravityScale = 0;
            physics.CurrentVelocity = UnityEngine.Vector2.zero;
            physics.Speed = 0;

            controller.NewVisual?.CrossFade(controller.NewVisual.Clips.DashBounceHash);

            base.Start();

            controller.AudioHandler?.StartJump();
            controller.StartCoroutine(controller.FreezeDamageEnumerator());
        }

        public override void End()
        {
            base.End();
            
            controller.AudioHandler?.StopJump();
        }

        public override void Update()
        {
            stateTimer += UnityEngine.Time.deltaTime;
            // Before DashBounceMinTime, guard and commands are ignored. Dash and dodge fall
            // through when not allowed, while jump and melee switch without any check.
            if (stateTimer > controller.NewSettings.DashBounceMinTime)
            {
                if (input.HoldingGuard && controller.Stats.ShieldAvailable)
                {
                    ChangeState(controller.GuardState);
                    return;
                }

                if (input.TryPeekCommand(out var command))
                {
                    switch (command)
                    {
                        case InputCommand.Dash:

                            if (physics.CanDash)
                            {
                                ChangeState(controller.DashState, true);
                                return;
                            }

                            break;

                        case InputCommand.Dodge:

                            if (stats.CanDodge)
                            {
                                ChangeState(controller.DodgeState, true);
                                return;
                            }

                            break;
                        case InputCommand.Jump:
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


            // Requiring forceApplied keeps the cleared starting velocity from counting as a fall.
            // There is no return, so the audio parameters still update this frame.
            if (forceApplied && physics.CurrentVelocity.y < 0)
            {
                ChangeState(controller.FallState);
            }
            
            controller.AudioHandler?.ChangeJumpParameters(stateTimer, controller.Stats.JumpCount);
        }

        public override void FixedUpdate()
        {
            if (!forceApplied)
            {
                if (input.Direction.x != 0)
                {
                    physics.CurrentVelocity = forwardSpeed * input.Direction.x * UnityEngine.Vector2.right;
                }
                else
                {
                    // With no horizontal input the bounce goes against the facing; facing right
                    // (1) at 6 units per second gives a velocity of -6 on x.
                    physics.CurrentVelocity = forwardSpeed * -physics.HorizontalDirection * UnityEngine.Vector2.right;
                }

                physics.AddForce(UnityEngine.Vector2.up * jumpForce, UnityEngine.ForceMode2D.Impulse);

                forceApplied = true;
                // Returning here skips the gravity restore on the launch step, so gravity returns
                // from the next physics step.
                return;
            }

            physics.GravityScale = controller.NewSettings.GravityScale;

            // Ground is probed only while descending, not during the rise.
            if (physics.CurrentVelocity.y < 0)
            {
                physics.CheckGround();
            }
        }

        public override string ToString()
        {
            return "MechaDashBounceState";
        }
    }
}
