/*
 * Drives a fresh first level with simulated input and engine steps, then checks the mecha's state
 * machine, position, velocity and stats against its own settings. Each test gets the mecha from
 * NewGame and then alternates input calls (Move, Tap, Engine.Press and Release) with time advances
 * (Engine.Step, RunFor, RunUntil). Assertions read state only after time has moved, so the order
 * of input then step matters. Limits come from NewSettings rather than fixed numbers, with
 * tolerance bands around heights and distances.
 */
using Play;
using Stubs;
using UnityEngine;
using Xunit;
using static Melretec.EKP.Tests.Game;

namespace Melretec.EKP.Tests
{
    /// <summary>The mecha moves: jobs P1–P5 and B5, in the first level.</summary>
    public class MechaMoveTests
    {
        /// <summary>
        /// Tests compare this state object by reference against the mecha's state fields with
        /// Assert.Same.
        /// </summary>
        private static State StateOf(MechaController mecha) => mecha.StateMachine.CurrentState;
        /// <summary>
        /// The implicit Vector3 to Vector2 conversion drops z, so tests check only x and y.
        /// </summary>
        private static Vector2 Position(MechaController mecha) => mecha.transform.position;

        [Fact]
        public void P1_HoldingRightWalksUpToMaxSpeedAndBrakesOnRelease()
        {
            var mecha = NewGame();
            Assert.Same(mecha.IdleState, StateOf(mecha));
            float maxSpeed = 0;
            Move(1);
            // Waits out the start-walk clip plus a small margin, so the animator has moved on to
            // the walk clip before its hash is checked.
            Engine.RunFor(mecha.NewVisual.Clips.StartWalkLength + 0.05f);
            var animator = mecha.NewVisual.GetComponent<Animator>();
            Assert.Equal(mecha.NewVisual.Clips.WalkHash, animator.GetCurrentAnimatorStateInfo(0).shortNameHash);
            // Samples speed over 60 single steps and keeps the peak, which is compared with
            // MaxSpeed to three decimal places.
            for (int i = 0; i < 60; i++)
            {
                Engine.Step();
                maxSpeed = Mathf.Max(maxSpeed, mecha.Physics.Speed);
            }
            Assert.Same(mecha.WalkState, StateOf(mecha));
            Assert.True(Position(mecha).x > 2f);
            Assert.Equal(mecha.NewSettings.MaxSpeed, maxSpeed, 3);
            // The walk must stay on the ground, with y at 0 to two decimals.
            Assert.Equal(0f, Position(mecha).y, 2);

            Move(0);
            // Releasing must pass through the brake state within 0.2 s before settling in idle
            // with no horizontal velocity.
            Assert.True(RunUntil(() => StateOf(mecha) == mecha.BrakeState, 0.2f));
            Assert.True(RunUntil(() => StateOf(mecha) == mecha.IdleState));
            Assert.Equal(0f, mecha.Physics.CurrentVelocity.x);
            // Errors raised at any point during the run must not appear in Engine.Exceptions.
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void P1_TurningAroundAndLockAimsInPlace()
        {
            var mecha = NewGame();
            Move(1);
            Engine.RunFor(0.5f);
            Move(-1);
            // Reversing while walking right must go through the turn-around state before walking
            // again, now facing -1.
            Assert.True(RunUntil(() => StateOf(mecha) == mecha.TurnAroundState, 0.5f));
            Assert.True(RunUntil(() => StateOf(mecha) == mecha.WalkState));
            Assert.Equal(-1f, mecha.Physics.HorizontalDirection);
            Move(0);
            Assert.True(RunUntil(() => StateOf(mecha) == mecha.IdleState));

            // Records x so the lock-aim press can be shown to turn the mecha without moving it.
            var x = Position(mecha).x;
            // F is held rather than tapped, so the lock stays on while right is pressed: the mecha
            // must stay idle, face +1 and keep its x to two decimals.
            Engine.Press("<Keyboard>/f");
            Move(1);
            Engine.RunFor(0.5f);
            Assert.Same(mecha.IdleState, StateOf(mecha));
            Assert.Equal(1f, mecha.Physics.HorizontalDirection);
            Assert.Equal(x, Position(mecha).x, 2);
        }

        [Fact]
        public void P2_JumpRisesLandsAndResetsJumpCount()
        {
            var mecha = NewGame();
            // Space is held through the whole jump so the full height is reached, and is released
            // only after landing.
            Engine.Press("<Keyboard>/space");
            Engine.Step();
            Assert.Same(mecha.JumpState, StateOf(mecha));
            float top = 0;
            // The predicate records the highest y on each step and stops at the landing state.
            RunUntil(() =>
            {
                top = Mathf.Max(top, Position(mecha).y);
                return StateOf(mecha) == mecha.LandState;
            });
            Engine.Release("<Keyboard>/space");
            // A band of 20% either side of JumpHeight: for a JumpHeight of 3, peaks from 2.4 to
            // 3.6 pass.
            Assert.InRange(top, mecha.NewSettings.JumpHeight * 0.8f, mecha.NewSettings.JumpHeight * 1.2f);
            Assert.Same(mecha.LandState, StateOf(mecha));
            // Landing resets the jump counter before the idle state is reached.
            Assert.Equal(0, mecha.Stats.JumpCount);
            Assert.True(RunUntil(() => StateOf(mecha) == mecha.IdleState));
            Assert.Equal(0f, Position(mecha).y, 2);
        }

        [Fact]
        public void P2_ShortPressJumpsLowerAndOneAirJumpIsAllowed()
        {
            var mecha = NewGame();
            // A tap releases space at once, so the peak must stay under the lower bound of the
            // held jump.
            Tap("<Keyboard>/space");
            float low = 0;
            RunUntil(() =>
            {
                low = Mathf.Max(low, Position(mecha).y);
                return StateOf(mecha) == mecha.LandState;
            });
            Assert.True(low < mecha.NewSettings.JumpHeight * 0.8f);
            RunUntil(() => StateOf(mecha) == mecha.IdleState);

            // Waits past JumpTimeToAirJump so the second tap counts as an air jump: ground jump
            // plus air jump gives 2.
            Tap("<Keyboard>/space");
            Engine.RunFor(mecha.NewSettings.JumpTimeToAirJump + 0.1f);
            Tap("<Keyboard>/space");
            Engine.Step();
            Assert.Equal(2, mecha.Stats.JumpCount);
            // A third tap after the same wait must not raise the count, so only one air jump is
            // allowed.
            Engine.RunFor(mecha.NewSettings.JumpTimeToAirJump + 0.1f);
            Tap("<Keyboard>/space");
            Engine.Step();
            Assert.Equal(2, mecha.Stats.JumpCount);

            // After a ground jump and an air dash, the air jump out of the fall counts once too.
            RunUntil(() => StateOf(mecha) == mecha.IdleState);
            // Ground jump, then a dash 0.2 s later; the dash is expected to end in the fall state.
            Tap("<Keyboard>/space");
            Engine.RunFor(0.2f);
            Tap("<Keyboard>/leftShift");
            Assert.True(RunUntil(() => StateOf(mecha) == mecha.FallState));
            // No step follows this tap, yet the state is already the jump. The count of 2 is the
            // ground jump plus this air jump, so the dash between them spends none.
            Tap("<Keyboard>/space");
            Assert.Same(mecha.JumpState, StateOf(mecha));
            Assert.Equal(2, mecha.Stats.JumpCount);
        }

        [Fact]
        public void P2_WalkingOffTheLedgeFallsAtMostAtMaxFallSpeed()
        {
            var mecha = NewGame();
            // At (-9, 3) the mecha stands on a raised ledge, as the next check shows: after half a
            // second y is still 3.
            mecha.transform.position = new Vector3(-9, 3);
            Engine.RunFor(0.5f);
            Assert.Equal(3f, Position(mecha).y, 2);
            // Walking left leads off the ledge into the fall; input is then dropped so only
            // gravity acts.
            Move(-1);
            Assert.True(RunUntil(() => StateOf(mecha) == mecha.FallState));
            Move(0);
            float fastest = 0;
            RunUntil(() =>
            {
                // Falling gives a negative y velocity, so Min keeps the fastest fall; its size may
                // exceed MaxFallSpeed's by at most 0.01.
                fastest = Mathf.Min(fastest, mecha.Physics.CurrentVelocity.y);
                return mecha.Physics.Grounded && Position(mecha).y < 0.01f;
            });
            Assert.True(fastest >= -Mathf.Abs(mecha.NewSettings.MaxFallSpeed) - 0.01f);
            Assert.True(RunUntil(() => StateOf(mecha) == mecha.IdleState));
        }

        [Fact]
        public void P3_SlidesDownAWallAndJumpsOffIt()
        {
            var mecha = NewGame();
            // Starts in the air at (10.5, 4); holding right against the wall must reach the
            // wall-slide state within 2 s.
            mecha.transform.position = new Vector3(10.5f, 4);
            Move(1);
            Assert.True(RunUntil(() => StateOf(mecha) == mecha.WallSlideState, 2f));
            // The cap is set each fixed step, before the physics step adds that step's gravity.
            var y = Position(mecha).y;
            Engine.RunFor(0.2f);
            // The bound is the slide speed less GravityScaled times one fixed step. For example, a
            // speed of 2, a GravityScaled of -50 and a 0.02 s step give 2 - (-1) = 3.
            float capped = Mathf.Abs(mecha.NewSettings.WallSlideSpeed) - mecha.Physics.GravityScaled * Time.fixedDeltaTime;
            // Average descent over 0.2 s is the drop in y divided by 0.2. The lower bound of 0.1
            // shows the mecha is still sliding, not stuck.
            Assert.InRange((y - Position(mecha).y) / 0.2f, 0.1f, capped + 0.1f);

            Tap("<Keyboard>/space");
            // After a wall jump and 0.3 s with no input, the mecha must be left of its start x and
            // face left.
            Assert.True(RunUntil(() => StateOf(mecha) == mecha.WallJumpState, 0.2f));
            Move(0);
            Engine.RunFor(0.3f);
            Assert.True(Position(mecha).x < 10.5f);
            Assert.True(mecha.Physics.HorizontalDirection < 0);
        }

        [Fact]
        public void P3_ClimbsAWallWhileHoldingUp()
        {
            var mecha = NewGame();
            mecha.transform.position = new Vector3(10.5f, 4);
            // Holding up as well as right gives the climb state instead of the slide, and y must
            // then rise over 0.3 s.
            Move(1, 1);
            Assert.True(RunUntil(() => StateOf(mecha) == mecha.WallClimbState, 2f));
            var y = Position(mecha).y;
            Engine.RunFor(0.3f);
            Assert.True(Position(mecha).y > y);
        }

        [Fact]
        public void P4_DashCoversItsDisplacementAndWaitsForItsCooldown()
        {
            var mecha = NewGame();
            // Waits one cooldown first, so the opening dash is not refused by it.
            Engine.RunFor(mecha.NewSettings.DashCooldownTime);
            Tap("<Keyboard>/leftShift");
            Assert.Same(mecha.DashState, StateOf(mecha));
            Assert.True(RunUntil(() => StateOf(mecha) != mecha.DashState));
            // x is read as the dash distance, which assumes the mecha starts at x = 0. The band is
            // 80% to 130% of DashDisplacement, e.g. 4 to 6.5 for a displacement of 5.
            var distance = Position(mecha).x;
            Assert.InRange(distance, mecha.NewSettings.DashDisplacement * 0.8f, mecha.NewSettings.DashDisplacement * 1.3f);

            // A second dash straight after the first is refused while the cooldown runs.
            Tap("<Keyboard>/leftShift");
            Engine.Step();
            Assert.NotSame(mecha.DashState, StateOf(mecha));
            RunUntil(() => StateOf(mecha) == mecha.IdleState);
            Engine.RunFor(mecha.NewSettings.DashCooldownTime);
            // After a full cooldown, holding up sends the dash upward, so y velocity must be
            // positive 0.1 s in.
            Move(0, 1);
            Tap("<Keyboard>/leftShift");
            Assert.Same(mecha.DashState, StateOf(mecha));
            Engine.RunFor(0.1f);
            Assert.True(mecha.Physics.CurrentVelocity.y > 0);
        }

        [Fact]
        public void P4_AShieldedDashIntoADroneDamagesItAndBouncesUp()
        {
            var mecha = NewGame();
            // GameObject.Find only returns active objects, so the level must hold an active object
            // named MeleeCentry.
            var drone = GameObject.Find("MeleeCentry").GetComponent<CentryController>();
            // The mecha at (15, 0) and the drone at (18, 1) put the drone three units ahead, so a
            // dash to the right meets it.
            mecha.transform.position = new Vector3(15f, 0f);
            drone.transform.position = new Vector3(18f, 1f);
            Engine.RunFor(mecha.NewSettings.DashCooldownTime);
            Move(1);
            Tap("<Keyboard>/leftShift");
            Assert.True(RunUntil(() => StateOf(mecha) == mecha.DashBounceState, 1f));
            Assert.True(drone.Stats.CurrentHealth < 30);
            // The bounce sets time scale to 0, yet upward velocity must follow within 0.5 s, so
            // whatever stopped time must let it run again.
            Assert.Equal(0f, Time.timeScale);
            Assert.True(RunUntil(() => mecha.Physics.CurrentVelocity.y > 0, 0.5f));
        }

        [Fact]
        public void P5_DodgeSwapsTheColliderIgnoresHitsAndHasACooldown()
        {
            var mecha = NewGame();
            // Waits one dodge cooldown so the first dodge can start.
            Engine.RunFor(mecha.NewSettings.DodgeCooldownTime);
            Tap("<Keyboard>/leftCtrl");
            Assert.Same(mecha.DodgeState, StateOf(mecha));
            // During the dodge the dodge collider takes the body collider's place, and a melee hit
            // of 10 must leave health unchanged.
            Assert.True(mecha.BodyDodgeCollider.enabled);
            Assert.False(mecha.BodyCollider.enabled);
            var health = mecha.Stats.CurrentHealth;
            mecha.HandleDamage(new AttackInfo { DamageAmount = 10, DamageType = DamageType.Melee });
            Assert.Equal(health, mecha.Stats.CurrentHealth);

            // When the dodge ends, the body collider is back on and x has passed half of
            // DodgeDisplacement.
            Assert.True(RunUntil(() => StateOf(mecha) != mecha.DodgeState));
            Assert.True(mecha.BodyCollider.enabled);
            Assert.True(Position(mecha).x > mecha.NewSettings.DodgeDisplacement * 0.5f);
            // A second dodge straight away is refused while the cooldown runs.
            Tap("<Keyboard>/leftCtrl");
            Engine.Step();
            Assert.NotSame(mecha.DodgeState, StateOf(mecha));

            // Instant death passes a dodge.
            Engine.RunFor(mecha.NewSettings.DodgeCooldownTime + 0.1f);
            Tap("<Keyboard>/leftCtrl");
            Assert.Same(mecha.DodgeState, StateOf(mecha));
            // Even at 1 damage, the InstantDeath type moves the dodging mecha straight to the die
            // state.
            mecha.HandleDamage(new AttackInfo { DamageAmount = 1, DamageType = DamageType.InstantDeath });
            Assert.Same(mecha.DieState, StateOf(mecha));
        }

        [Fact]
        public void B5_InputFollowsTheGameStateAndTheDeviceInUse()
        {
            var mecha = NewGame();
            // In the Menu game state movement input is ignored, so the mecha stays idle while
            // right is held.
            GameManager.Instance.CurrentState = GameState.Menu;
            Move(1);
            Engine.RunFor(0.3f);
            Assert.Same(mecha.IdleState, StateOf(mecha));
            Move(0);
            // Right is released, the state is set back to Gameplay, and a fresh press must then
            // make the mecha walk.
            GameManager.Instance.CurrentState = GameState.Gameplay;
            Move(1);
            Engine.RunFor(0.3f);
            Assert.Same(mecha.WalkState, StateOf(mecha));

            // Any press on a device switches the scheme, and the Jump binding name follows it:
            // Button South on a generic gamepad, Cross on a DualShock, Space on the keyboard.
            Tap("<Gamepad>/buttonEast");
            Assert.Equal(InputScheme.Gamepad, InputGame.CurrentControlScheme);
            Assert.Equal("Button South", InputGame.GetBindingForAction(InputCommand.Jump));
            Tap("<DualShockGamepad>/buttonEast");
            Assert.Equal(InputScheme.PlayStation, InputGame.CurrentControlScheme);
            Assert.Equal("Cross", InputGame.GetBindingForAction(InputCommand.Jump));
            Tap("<Keyboard>/q");
            Assert.Equal(InputScheme.Keyboard, InputGame.CurrentControlScheme);
            Assert.Equal("Space", InputGame.GetBindingForAction(InputCommand.Jump));
        }

        [Fact]
        public void OnePressSpendsOneJumpWhateverTheAirJumpWindow()
        {
            var mecha = NewGame();
            // Shortens the air-jump window to 0.05 s by setting the field by name. One tap
            // followed by 0.3 s must still count one jump, so a single press is never spent twice
            // when the window ends mid-jump.
            mecha.NewSettings.Set("jumpTimeToAirJump", 0.05f);
            Tap("<Keyboard>/space");
            Engine.RunFor(0.3f);
            Assert.Equal(1, mecha.Stats.JumpCount);
        }

        [Fact]
        public void CommandsExpireAfterTheirBufferTime()
        {
            var mecha = NewGame();
            // The waiting state leaves the jump command queued where TryPeekCommand can still see
            // it.
            mecha.StateMachine.ChangeState(mecha.WaitingState);
            Tap("<Keyboard>/space");
            Assert.True(mecha.Input.TryPeekCommand(out var command));
            Assert.Equal(InputCommand.Jump, command);
            // After 0.25 s the command is gone, so its buffer time is shorter than that.
            Engine.RunFor(0.25f);
            Assert.False(mecha.Input.TryPeekCommand(out _));
        }
    }
}
