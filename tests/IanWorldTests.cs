/*
 * Checks Ian on foot, the follower, the NPC and the world objects in Level2. Start boots the
 * player, resets the save, lets a test edit it and loads the level at a door. Then Game's Move and
 * Tap, Engine.Press and Release and RunUntil act as the player's input over frames. Most checks
 * read Ian's state machine, positions in level coordinates, shown objects or the save. Time limits
 * passed to RunUntil bound how quickly each change must happen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using Play;
using Stubs;
using UnityEngine;
using Xunit;
using static Melretec.EKP.Tests.Game;
using Object = UnityEngine.Object;

namespace Melretec.EKP.Tests
{
    /// <summary>Ian on foot, the follower and the world objects: jobs I1–I5 and W5–W8, in the on-foot level.</summary>
    public class IanWorldTests
    {
        /// <summary>
        /// Control path of the jump key.
        /// </summary>
        private const string Jump = "<Keyboard>/space";

        /// <summary>A new game's save (changed by save), then the on-foot level loaded at the door.</summary>
        private static IanController Start(Letter door = Letter.None, Action<SaveData> save = null)
        {
            Boot();
            // The save is reset before the callback, so the callback edits a new-game save that
            // the level load then reads.
            SaveManager.ResetData();
            save?.Invoke(SaveManager.SaveData);
            SceneManager.Instance.LoadGameScene(Resources.Load<GameScene>("Level2"), door);
            Engine.RunFor(3f);
            return IanController.Instance;
        }

        /// <summary>Puts a character at a spot of the level to start from there.</summary>
        private static void Place(Component character, float x, float y)
        {
            character.transform.position = new Vector2(x, y);
            // One frame lets physics and triggers react to the new position before anything is
            // checked.
            Engine.Step();
        }

        private static State StateOf(IanController ian) => ian.StateMachine.CurrentState;
        private static FollowerController Follower => Object.FindObjectOfType<FollowerController>();
        private static Vector2 At(Component c) => c.transform.position;
        /// <summary>
        /// GameObject.Find only returns active objects, so a name that is found means the object is
        /// shown.
        /// </summary>
        private static bool Shown(string name) => GameObject.Find(name);
        /// <summary>
        /// Reads the ground mask by name from a physics component through the Get helper.
        /// </summary>
        private static int GroundMask(object physics) => (LayerMask)physics.Get("groundMask");

        /// <summary>
        /// Presses jump and tracks the highest y until Ian lands. If hold is false the key is
        /// released on the first checked frame. The final wait for Idle ensures that the next jump
        /// starts from rest.
        /// </summary>
        private static float JumpPeak(IanController ian, bool hold)
        {
            float peak = 0;
            Engine.Press(Jump);
            RunUntil(() =>
            {
                if (!hold) Engine.Release(Jump);
                peak = Mathf.Max(peak, ian.transform.position.y);
                return StateOf(ian) == ian.LandState;
            });
            Engine.Release(Jump);
            Assert.True(RunUntil(() => StateOf(ian) == ian.IdleState));
            return peak;
        }

        [Fact]
        public void I1_WalksTurnsAroundUpTheSlopeAndFallsOffTheLedge()
        {
            var ian = Start();
            var states = new List<State>();
            // Records every state transition so the whole sequence can be compared below.
            ian.StateMachine.OnStateChanged += states.Add;
            var animator = ian.GetComponentInChildren<Animator>();
            // Compares the hash of the current animator state on layer 0 with the clip name.
            bool Playing(string clip) => animator.GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash(clip);
            Move(1);
            Assert.True(RunUntil(() => StateOf(ian) == ian.StartWalkingState, 0.1f));
            Assert.True(Playing("TurnRight"));
            Engine.RunFor(1f);
            Assert.Same(ian.WalkState, StateOf(ian));
            // After a second of walking, Ian's speed has reached the configured maximum.
            Assert.Equal(ian.Settings.MaxSpeed, ian.Physics.Speed);
            Move(-1);
            Assert.True(RunUntil(() => StateOf(ian) == ian.TurnAroundState, 0.1f));
            Assert.True(Playing("TurnAroundLeft"));
            Move(0);
            Assert.True(RunUntil(() => StateOf(ian) == ian.IdleState, 0.4f));
            // The exact sequence shows that no other state came between walking, turning and
            // stopping.
            Assert.Equal(new State[] { ian.StartWalkingState, ian.WalkState, ian.TurnAroundState, ian.IdleState }, states);

            // From x 5.5 Ian walks up the slope: past x 9.5 he stands between y 0.7 and 1, then
            // walks off the ledge, falls and lands back at y 0 still walking.
            Place(ian, 5.5f, 0);
            Move(1);
            Assert.True(RunUntil(() => At(ian).x > 9.5f));
            Assert.InRange(At(ian).y, 0.7f, 1f);
            Assert.True(RunUntil(() => StateOf(ian) == ian.FallState));
            Assert.True(RunUntil(() => StateOf(ian) == ian.WalkState));
            Assert.Contains(ian.LandState, states);
            Assert.Equal(0f, At(ian).y);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void I1_JumpsOnlyWithTheBionicLegHigherWhenHeld()
        {
            var ian = Start();
            var animator = ian.GetComponentInChildren<Animator>();
            var commands = new List<InputCommand>();
            // Records each input command, so a jump press that does nothing can still be shown to
            // have reached the game.
            InputGame.OnAny += (_, command) => commands.Add(command);
            // Without the bionic leg a jump press leaves Ian idle and the crutches animator is in
            // use.
            ian.Stats.HasBionicLeg = false;
            Tap(Jump);
            Engine.RunFor(0.3f);
            Assert.Same(ian.IdleState, StateOf(ian));
            Assert.Equal(new[] { InputCommand.Jump }, commands.Distinct());
            Assert.Equal("IanCrutches", animator.runtimeAnimatorController.name);

            ian.Stats.HasBionicLeg = true;
            // The held jump peaks between 1.3 and JumpHeight. The tapped jump reaches at least
            // MinimumJumpHeight and stays at least 0.3 lower than the held one.
            float held = JumpPeak(ian, hold: true), tapped = JumpPeak(ian, hold: false);
            Assert.InRange(held, 1.3f, ian.Settings.JumpHeight);
            Assert.InRange(tapped, ian.Settings.MinimumJumpHeight, held - 0.3f);
            Assert.Equal("IanBionicLeg", animator.runtimeAnimatorController.name);
            Assert.Contains(Audio.Played, s => s.Path == "event:/Ian/Jump");
            Assert.Contains(Audio.Played, s => s.Path == "event:/Ian/Land");
        }

        [Fact]
        public void I1_CoyoteTimeStillJumpsJustAfterWalkingOffTheLedge()
        {
            var ian = Start();
            // Starts on the ledge at (11, 1). The jump tap comes only after Ian has begun to fall
            // and must still start a jump.
            Place(ian, 11, 1);
            Move(1);
            Assert.True(RunUntil(() => StateOf(ian) == ian.FallState));
            Tap(Jump);
            Assert.Same(ian.JumpState, StateOf(ian));
        }

        [Fact]
        public void I2_ClimbsTheBackgroundStairsUpAndDown()
        {
            var ian = Start();
            // x 18 is the foot of the stairs. Pushing up enters the stairs within 0.1 s, with
            // gravity off while climbing, and Ian ends idle at the top at y 4.
            Place(ian, 18, 0);
            Move(0, 1);
            Assert.True(RunUntil(() => StateOf(ian) == ian.StairsState, 0.1f));
            Assert.Equal(0f, ian.Physics.GravityScale);
            Assert.True(RunUntil(() => StateOf(ian) == ian.IdleState && At(ian).y == 4f));

            // Pushing diagonally down and left leaves the top onto the stairs, and Ian arrives
            // walking at y 0.
            Move(-0.7f, -0.7f);
            Assert.True(RunUntil(() => StateOf(ian) == ian.StairsState, 0.1f));
            Assert.True(RunUntil(() => StateOf(ian) == ian.WalkState && At(ian).y == 0f));
            // The stair top is ground again on the next climb.
            Move(0, 1);
            Assert.True(RunUntil(() => StateOf(ian) == ian.IdleState && At(ian).y == 4f));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void I3_TheNearestInteractableShowsItsHintAndUpEntersADoor()
        {
            var ian = Start();
            var item = Object.FindObjectOfType<DroppedItem>();
            // No hint shows at the start. At x 1.8 the dropped item is the nearest interactable
            // and its hint appears.
            Assert.False(Shown("Hint"));
            Place(ian, 1.8f, 0);
            Assert.True(Shown("Hint"));
            var commands = new List<InputCommand>();
            InputGame.OnAny += (_, command) => commands.Add(command);
            Tap("<Keyboard>/e");
            // One more frame runs after the tap before the hint and the save are checked.
            Engine.Step();
            Assert.False(Shown("Hint"));
            Assert.Equal(new[] { InputCommand.Interact }, commands.Distinct());
            Assert.True(SaveManager.SaveData.HasItem(item.DialogueItem));

            // Standing at door A since the load, the first press of up enters it.
            Place(ian, -5, 0);
            Move(0, 1);
            // x 38 is where Ian stands when the level is loaded at door B, so entering door A
            // takes him there.
            Assert.True(RunUntil(() => At(ian).x == 38f));
        }

        [Fact]
        public void I4_TheFollowerWalksBehindIanIdlesNearHimAndClimbsTheStairs()
        {
            var ian = Start();
            var follower = Follower;
            Assert.Same(follower.IdleState, follower.StateMachine.CurrentState);
            float fastest = 0;
            Move(1);
            // Samples the highest path speed over 90 frames while Ian walks away. It equals
            // WalkingSpeed, so the follower never runs at this short distance.
            for (int i = 0; i < 90; i++, Engine.Step()) fastest = Mathf.Max(fastest, follower.PathFinder.CurrentSpeed);
            Assert.Equal(follower.Settings.WalkingSpeed, fastest);
            Move(0);
            Assert.True(RunUntil(() => follower.StateMachine.CurrentState == follower.IdleState && follower.PathFinder.CurrentSpeed == 0));
            // Once Ian stops, the follower comes to rest idle between 1 and IdleDistance from him.
            Assert.InRange(Vector2.Distance(At(ian), At(follower)), 1f, follower.Settings.IdleDistance);

            // Ian stands at the stair top (21, 4) and the follower at the bottom (17, 0). The
            // follower must enter its stairs state within 0.2 s and end idle near y 4, checked to
            // one decimal.
            Place(ian, 21, 4);
            Place(follower, 17, 0);
            Assert.True(RunUntil(() => follower.StateMachine.CurrentState == follower.StairsState, 0.2f));
            Assert.True(RunUntil(() => follower.StateMachine.CurrentState == follower.IdleState));
            Assert.Equal(4f, At(follower).y, 1);

            // The older pathfinder at the stair top's edge, its side rays half off it, stands on it.
            FollowerPathfinderOld old = null;
            Engine.Build(() =>
            {
                // The second pathfinder uses the scene follower's settings and controller, set by
                // field name.
                old = SceneKit.New<FollowerPathfinderOld>("OldFollower").Set(("settings", follower.Settings), ("controller", follower));
                old.Add<Rigidbody2D>();
                old.Add<BoxCollider2D>().Set(("size", new Vector2(0.6f, 1.4f)), ("offset", new Vector2(0, 0.85f)));
                old.Add<Pathfinding.Seeker>();
                old.Add<Pathfinding.AIPath>();
                old.transform.position = new Vector2(24.2f, 4);
            });
            Engine.RunFor(0.2f);
            // Two-decimal precision shows that it stood on the stair top's edge instead of sinking
            // or falling.
            Assert.Equal(4f, At(old).y, 2);
        }

        [Fact]
        public void I4_WithItsSaveFlagTheFollowerStartsOnIanAndRunsWhenFar()
        {
            // With the following flag in the save and the load at door B, the follower starts
            // within IdleDistance of Ian.
            var ian = Start(Letter.B, save => save.AddFlag(OnFootLevel.FollowingFlag));
            var follower = Follower;
            Assert.InRange(Vector2.Distance(At(ian), At(follower)), 0f, follower.Settings.IdleDistance);

            // Moving Ian to the origin puts him far away. The follower must run only while at
            // least RunningDistance away, and switch back to walking within 5 s once closer than
            // that.
            Place(ian, 0, 0);
            Assert.True(RunUntil(() => follower.PathFinder.CurrentSpeed == follower.Settings.RunningSpeed));
            Assert.True(follower.PathFinder.DistanceToTarget() >= follower.Settings.RunningDistance);
            Assert.True(RunUntil(() => follower.PathFinder.CurrentSpeed == follower.Settings.WalkingSpeed, 5f));
            Assert.True(follower.PathFinder.DistanceToTarget() < follower.Settings.RunningDistance);
        }

        [Fact]
        public void I5_TheNpcWalksBetweenItsStopsAndIdlesAndWaypointsBranch()
        {
            Start();
            var visuals = GameObject.Find("NpcVisuals");
            var animator = visuals.GetComponent<Animator>();
            var wobble = visuals.GetComponent<AirWobbleInteractor>();
            bool Playing(string state) => animator.GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash(state);
            // The NPC first idles at x 40 in one of two idle animations, then walks right past
            // 40.5 and stops at 44.
            Assert.True(RunUntil(() => At(visuals.transform).x == 40f && (Playing("IdleA") || Playing("IdleB")), 3f));
            Assert.True(RunUntil(() => Playing("Walk") && At(visuals.transform).x > 40.5f, 6f));
            // While the NPC walks right, its wobble direction lies between 0.3 and 1.
            Assert.InRange(wobble.GetDirection(), 0.3f, 1f);
            Assert.True(RunUntil(() => At(visuals.transform).x == 44f, 5f));
            // One placed away from the origin that stands still has no speed.
            var still = SceneKit.New<AirWobbleInteractor>("StillWobble").Set("maxSpeed", 2f);
            still.transform.position = new Vector2(5, 0);
            Engine.RunFor(0.1f);
            Assert.Equal(0f, still.GetDirection());

            var start = GameObject.Find("Waypoint0").GetComponent<Waypoint>();
            // Waypoint0 may branch to either Waypoint1 or Waypoint2, and Waypoint1 has no next
            // waypoint.
            Assert.Contains(start.GetNextWaypoint().name, new[] { "Waypoint1", "Waypoint2" });
            Assert.Null(GameObject.Find("Waypoint1").GetComponent<Waypoint>().GetNextWaypoint());
        }

        [Fact]
        public void W5_APickedUpItemIsSavedAndShownByTheAcquiredItemDialog()
        {
            var ian = Start();
            var item = Object.FindObjectOfType<DroppedItem>();
            Place(ian, 1.8f, 0);
            Tap("<Keyboard>/e");
            Engine.Step();
            var dialog = UIAcquiredItemDialog.Instance.GetComponent<Animator>();
            Assert.Equal(Animator.StringToHash("Show"), dialog.GetCurrentAnimatorStateInfo(0).shortNameHash);
            Assert.Equal("Keycard", GameObject.Find("ItemName").GetComponent<TMPro.TMP_Text>().text);
            // SaveFileHandler.Read shows that the pickup was written to the save file, not only to
            // the data in memory.
            Assert.True(SaveFileHandler.Read().HasItem(item.DialogueItem));

            Click("OkButton");
            Assert.Equal(Animator.StringToHash("Hide"), dialog.GetCurrentAnimatorStateInfo(0).shortNameHash);
            // After the dialog hides, the item's visual is gone within 0.6 s.
            Engine.RunFor(0.6f);
            Assert.False(item.GetComponentInChildren<DroppedItemVisual>());
        }

        [Fact]
        public void W5_AnItemAlreadyOwnedStartsHiddenAndIsNotTakenAgain()
        {
            var keycard = Resources.Load<DialogueItem>("Keycard");
            var ian = Start(save: save => save.AddItem(keycard));
            var item = Object.FindObjectOfType<DroppedItem>();
            // An item already in the save has its collider disabled and its container hidden, and
            // no hint shows near it.
            Assert.False(item.GetComponent<BoxCollider2D>().enabled);
            Assert.False(Shown("Container"));
            Place(ian, 1.8f, 0);
            Assert.False(Shown("Hint"));
            // Calling Interact directly must not open the acquired-item dialog, and the item's
            // slot in the save still holds Keycard.
            item.Interact();
            Engine.RunFor(0.5f);
            Assert.False(Shown("ItemName") && UIAcquiredItemDialog.Instance.GetComponent<Animator>()
                .GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash("Show"));
            Assert.Equal("Keycard", SaveManager.SaveData.GetItemName(keycard.Slot));
        }

        [Fact]
        public void W6_DoorManagerPlacesIanAtTheTargetDoorAndADoorLoadsTheMechaLevelAtItsDoor()
        {
            var ian = Start(Letter.B);
            // Loading at door B places Ian at (38, 0).
            Assert.Equal(new Vector2(38, 0), At(ian));
            Place(ian, -8, 0);
            Move(0, 1);
            // The mecha leaves Level1's door A through its ExitDoor.
            Assert.True(RunUntil(() => MechaController.Instance && MechaController.Instance.StateMachine.CurrentState == MechaController.Instance.JumpState, 4f));
            Assert.Equal("Level1", SceneManager.CurrentGameScene.name);
            // Entering the door at x -8 loads Level1, where the mecha starts at x -25 in its jump
            // state within 4 s.
            Assert.Equal(-25f, MechaController.Instance.transform.position.x);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void U1_EscapePausesTheOnFootLevelAndResumeReturnsToPlay()
        {
            Start();
            Tap("<Keyboard>/escape");
            // Escape pauses the game and stops time in the same frame as the tap.
            Assert.Equal((GameState.Pause, 0f), (GameManager.Instance.CurrentState, Time.timeScale));
            Engine.RunFor(0.3f);
            Click("ResumeButton");
            // The Resume button restores Gameplay and a time scale of 1 at once.
            Assert.Equal((GameState.Gameplay, 1f), (GameManager.Instance.CurrentState, Time.timeScale));
        }

        [Fact]
        public void W7_TheElevatorCarriesIanBetweenItsStopsFromItsPanel()
        {
            var ian = Start();
            var elevator = Object.FindObjectOfType<ElevatorManager>();
            Assert.False(Shown("ElevatorButtons"));
            // At x 34 the elevator panel appears after one more frame.
            Place(ian, 34, 0);
            Engine.Step();
            Assert.True(Shown("ElevatorButtons"));
            Click("DownButton");
            // At its lower stop the down button leaves the elevator still (Direction 0). Up starts
            // it (1), and it stops again within 3 s with Ian at y 4.
            Assert.Equal(0, elevator.Direction);
            Click("UpButton");
            Assert.Equal(1, elevator.Direction);
            Assert.True(RunUntil(() => elevator.Direction == 0, 3f));
            Assert.Equal(4f, At(ian).y, 1);

            Move(1);
            Engine.RunFor(0.1f);
            // Walking away hides the panel within 0.1 s.
            Assert.False(Shown("ElevatorButtons"));
        }

        [Fact]
        public void W8_IanDropsThroughAOneWayPlatformThatHoldsAgainLater()
        {
            var ian = Start();
            // Ian starts on the one-way platform at y 1.2. Holding down while pressing jump makes
            // him drop through and land at y 0.
            Place(ian, 28, 1.2f);
            Assert.True(RunUntil(() => StateOf(ian) == ian.IdleState));
            Move(0, -1);
            Engine.Press(Jump);
            Assert.True(RunUntil(() => StateOf(ian) == ian.LandState));
            Engine.Release(Jump);
            Move(0);
            Assert.True(RunUntil(() => StateOf(ian) == ian.IdleState));
            Assert.Equal(0f, At(ian).y);

            // After a second the platform holds again, so a full jump from below lands back on it
            // at y 1.2.
            Engine.RunFor(1f);
            JumpPeak(ian, hold: true);
            Assert.Equal(1.2f, At(ian).y, 2);
        }

        [Fact]
        public void W8_TheStairTopTriggerOpensTheGroundMaskAndZonesSwitchTheCamera()
        {
            var ian = Start();
            var follower = Follower;
            var brain = Object.FindObjectOfType<CinemachineBrain>();
            // The camera starts as CamStart. Placing Ian and the follower on the stair top
            // switches it to CamTower.
            Assert.Equal("CamStart", brain.ActiveVirtualCamera.Name);
            Place(ian, 19, 4);
            Place(follower, 21, 4);
            Assert.Equal("CamTower", brain.ActiveVirtualCamera.Name);

            // The bit for the stair-top layer in a layer mask.
            int stairTop = 1 << OnFootLevel.StairTop;
            // On the stair top Ian's ground mask includes that layer. Stepping down and left
            // removes it within 0.1 s, so he falls to y 0, and the follower's mask loses the layer
            // too once it is down.
            Assert.NotEqual(0, GroundMask(ian.Physics) & stairTop);
            Move(-0.7f, -0.7f);
            Engine.RunFor(0.1f);
            Assert.Equal(0, GroundMask(ian.Physics) & stairTop);
            Assert.True(RunUntil(() => At(ian).y == 0f));
            Move(0);
            Assert.True(RunUntil(() => At(follower).y < 0.1f));
            Assert.Equal(0, GroundMask(follower.PathFinder) & stairTop);
        }
    }
}
