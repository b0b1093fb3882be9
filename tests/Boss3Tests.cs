/*
 * Drives the third boss fight through the game's test harness. Each fact boots the game, loads
 * Boss3Level, then feeds in time, input and damage. It asserts on the boss's state machine, its
 * saws and drills, the mecha's health, dialogue, pause and FMOD audio. Level returns the idle boss
 * with its intro on; Battle builds on it by tapping Next and waiting for the first WaitingState,
 * so most facts begin mid-fight. Hit deals damage through a child HurtBox. The asserted healths
 * follow from the boss starting at 50 and the mecha at 100.
 */
using System.Linq;
using FMOD.Studio;
using Stubs;
using UnityEngine;
using Xunit;
using static Melretec.EKP.Tests.Game;

namespace Melretec.EKP.Tests
{
    /// <summary>Boss 3: jobs K1–K6 in the boss level.</summary>
    public class Boss3Tests
    {
        /// <summary>
        /// Alarm and Music are FMOD event paths matched against the instances Audio records; Next
        /// is the control path that Tap presses to advance a dialogue line.
        /// </summary>
        private const string Alarm = "event:/Music/Boss3Alarm", Music = "event:/Music/Boss3", Next = "<Keyboard>/enter";

        private static State StateOf(Boss3Controller boss) => boss.StateMachine.CurrentState;
        /// <summary>
        /// Read afresh on each use, so a value kept in a local before an action can be compared
        /// with the value after it.
        /// </summary>
        private static int MechaHealth => MechaController.Instance.Stats.CurrentHealth;

        /// <summary>Boots into the boss level; by then the idle boss's intro dialogue is on.</summary>
        private static Boss3Controller Level()
        {
            Boot(clearSave: true);
            SceneManager.Instance.LoadGameScene(Resources.Load<GameScene>("Boss3Level"));
            // Three seconds of simulated time let the scene finish loading and the intro dialogue
            // start before the boss is looked up.
            Engine.RunFor(3f);
            return Object.FindObjectOfType<Boss3Controller>();
        }

        /// <summary>The boss level with the fight started by the intro's end, and the first cry over.</summary>
        private static Boss3Controller Battle()
        {
            var boss = Level();
            Tap(Next);
            // RunUntil is wrapped in Assert.True here and below, so a state that is never reached
            // fails the fact at that step.
            Assert.True(RunUntil(() => StateOf(boss) == boss.WaitingState));
            return boss;
        }

        /// <summary>A hit through a hurt box, as the mecha's weapons deal it.</summary>
        private static void Hit(Component owner, int amount) => owner.GetComponentInChildren<HurtBox>()
            .TakeDamage(new AttackInfo { DamageAmount = amount, DamageType = DamageType.Bullet, HitDirection = Vector2.right });

        /// <summary>
        /// Any result other than OK from getPlaybackState counts as not playing.
        /// </summary>
        private static bool Playing(EventInstance instance) =>
            instance.getPlaybackState(out var state) == FMOD.RESULT.OK && state == PLAYBACK_STATE.PLAYING;

        [Fact]
        public void K1_TheIdleBossPlaysItsIntroAndItsEndStartsTheFight()
        {
            var boss = Level();
            Assert.Same(boss.IdleState, StateOf(boss));
            Assert.Same(boss.StartDialogueNpc.Dialogues[0], DialogueManager.Instance.CurrentDialogue);
            Assert.Equal(GameState.Cutscene, GameManager.Instance.CurrentState);
            // The intro has a single node, so one Next press below is enough to reach its end.
            Assert.Equal("Intruder. Your journey ends in this hangar.", DialogueManager.Instance.CurrentNode.DisplayText);

            // Next on its only line ends the dialogue, and its end starts the fight.
            Tap(Next);
            Assert.Equal(GameState.Gameplay, GameManager.Instance.CurrentState);
            Assert.Same(boss.BattleCryState, StateOf(boss));
            // Phase 1 and ShouldChangePhase false are the values WaitingState later reads when it
            // picks the next move.
            Assert.Equal(1, boss.Phase);
            Assert.False(boss.ShouldChangePhase);
            // Checks that Engine.Exceptions stayed empty through the intro and the switch into the
            // fight.
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void K2_PhaseOneThrowsWandersAndDashesWhenTheSawIsDestroyed()
        {
            var boss = Battle();
            // Phase 1 runs anticipation, then throw, then moving, and the saw is out by the time
            // the boss walks.
            Assert.True(RunUntil(() => StateOf(boss) == boss.AnticipationState));
            Assert.True(RunUntil(() => StateOf(boss) == boss.ThrowState));
            Assert.True(RunUntil(() => StateOf(boss) == boss.MovingState));
            Assert.True(boss.Saws[0].IsMoving());
            var start = boss.transform.position;
            Engine.RunFor(0.5f);
            Assert.NotEqual(start, boss.transform.position);
            // At each point it reaches it pauses 2 s.
            var last = Vector3.zero;
            // Shift returns how far the boss moved since the previous call. Because last starts at
            // zero, the first call returns a large distance and never counts as a stop.
            float Shift() { var was = last; last = boss.transform.position; return Vector3.Distance(was, last); }
            // A frame with no movement only counts as a stop when deltaTime is above zero, which
            // rules out frames where time stood still.
            Assert.True(RunUntil(() => Shift() < 0.001f && Time.deltaTime > 0f, 8f));
            float stop = Time.time;
            Assert.True(RunUntil(() => Shift() >= 0.001f, 3f));
            // The pause, measured from the first still frame to the first moving one, must be 2 s
            // within 0.1 s.
            Assert.InRange(Time.time - stop, 1.9f, 2.1f);

            // Twenty damage destroys a saw, as Saw_HurtBoxIsOnOnlyWhileTheSawIsOut shows. Its loss
            // sends the boss to WaitingState in the same call, and that state then chooses the
            // dash.
            Hit(boss.Saws[0], 20);
            Assert.Same(boss.WaitingState, StateOf(boss));
            Assert.True(RunUntil(() => StateOf(boss) == boss.DashState));
            // Health is read once the dash has begun, so the drop of 2 comes from the dash alone.
            int health = MechaHealth;
            Assert.True(RunUntil(() => StateOf(boss) == boss.WaitingState));
            // The dash crosses the view at the mecha's height and hits it on the way.
            Assert.Equal(health - 2, MechaHealth);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void K3_AThrownSawFliesAtTheMechaAndComesBackHidden()
        {
            var boss = Battle();
            var saw = boss.Saws[0];
            Assert.True(RunUntil(saw.IsMoving, 5f));
            Assert.True(saw.SpriteRenderer.gameObject.activeSelf && !saw.Rigidbody.isKinematic);
            // The thrown saw has reached the mecha.
            Assert.True(RunUntil(() => MechaHealth < 100));

            // A hit past the half of phase 1 calls the saw back.
            Hit(boss, 11);
            // The recall happens within the Hit call: the boss and the saw change state without a
            // frame passing.
            Assert.Same(boss.AttractSawsState, StateOf(boss));
            Assert.Same(saw.ComingBackState, saw.StateMachine.CurrentState);
            Assert.True(RunUntil(() => saw.StateMachine.CurrentState == saw.HiddenState));
            Assert.False(saw.SpriteRenderer.gameObject.activeSelf);
            Assert.True(RunUntil(() => StateOf(boss) == boss.WaitingState));
        }

        [Fact]
        public void K4_DrillsEjectAimAndFlyAtTheMecha()
        {
            var boss = Battle();
            // A hit to the end of phase 1 starts phase 2: a cry, then three drills.
            Hit(boss, 18);
            Assert.Equal(2, boss.Phase);
            Assert.True(RunUntil(() => StateOf(boss) == boss.DrillsState, 5f));
            var drill = boss.Drills[0];
            Assert.True(RunUntil(() => drill.StateMachine.CurrentState == drill.EjectState));
            // The first drill arcs right from the right hatch, then aims and flies at the mecha.
            Engine.RunFor(0.5f);
            Assert.True(drill.transform.position.x > boss.DrillPoint2.position.x);
            Assert.True(RunUntil(() => drill.StateMachine.CurrentState == drill.AttackState));
            Assert.True(RunUntil(() => drill.StateMachine.CurrentState == drill.HiddenState));
            // One drill's flight costs the mecha a single point, 100 to 99.
            Assert.Equal(99, MechaHealth);
            Assert.Contains("event:/Boss3/DrillExplosion", Audio.Paths);
            Assert.True(RunUntil(() => StateOf(boss) == boss.WaitingState, 4f));
            // Only three drills fly. Drills[2] is still out when the boss is back to waiting,
            // while the unused Drills[3] stays hidden.
            Assert.NotSame(boss.Drills[2].HiddenState, boss.Drills[2].StateMachine.CurrentState);
            Assert.Same(boss.Drills[3].HiddenState, boss.Drills[3].StateMachine.CurrentState);
        }

        [Fact]
        public void K5_HitsToTheThresholdsChangeThePhaseAndTheCryShieldsTheBoss()
        {
            var boss = Battle();
            // 50 minus 11 is 39. That is past the midpoint of phase 1's span from 50 to 32, so
            // SecondHalf is set while Phase stays 1.
            Hit(boss, 11);
            Assert.True(boss.SecondHalf);
            Assert.Equal(1, boss.Phase);
            // Seven more take health to 32, the phase 2 threshold.
            Hit(boss, 7);
            Assert.Equal((2, 32), (boss.Phase, boss.Health));
            Assert.True(RunUntil(() => StateOf(boss) == boss.BattleCryState, 3f));

            // Before 60% of the cry, hits only sound.
            Hit(boss, 5);
            Assert.Equal(32, boss.Health);
            Assert.Contains("event:/Boss3/InvulnerabilityHit", Audio.Paths);
            // After 0.7 s more the shield no longer holds, and 16 damage takes 32 to 16, which
            // starts phase 3.
            Engine.RunFor(0.7f);
            Hit(boss, 16);
            Assert.Equal((3, 16), (boss.Phase, boss.Health));
        }

        [Fact]
        public void K5_TheKillingHitEndsTheFightStopsSawsAndDrillsAndTheMechaWaits()
        {
            var boss = Battle();
            Hit(boss, 18);
            // Waiting for the second drill to eject puts the kill in the middle of a drill volley.
            Assert.True(RunUntil(() => boss.Drills[1].StateMachine.CurrentState == boss.Drills[1].EjectState, 6f));
            // Holding the left mouse button keeps the mecha's gun firing, so the test can check
            // that the kill stops it.
            Engine.Press("<Mouse>/leftButton");
            Assert.True(RunUntil(() => MechaController.Instance.Shooter.Weapon.IsActive, 1f));
            // Forty is more than the 32 left, so this hit kills the boss.
            Hit(boss, 40);
            Assert.Same(boss.DyingState, StateOf(boss));
            Assert.Equal(GameState.Cutscene, GameManager.Instance.CurrentState);
            Assert.Same(MechaController.Instance.WaitingState, MechaController.Instance.StateMachine.CurrentState);
            Assert.All(boss.Drills, d => Assert.Same(d.HiddenState, d.StateMachine.CurrentState));
            Assert.All(boss.Saws, s => Assert.Same(s.HiddenState, s.StateMachine.CurrentState));
            // No instance of the boss music is still playing.
            Assert.DoesNotContain(Audio.Instances(Music), Playing);

            // Health and the gun-shot count are taken at the kill. Over the next 1.2 s neither may
            // change while the end dialogue comes up.
            int health = MechaHealth, shots = Audio.Paths.Count(p => p == "event:/Mecha/Gun");
            Engine.RunFor(1.2f);
            Assert.False(MechaController.Instance.Shooter.Weapon.IsActive);
            Assert.Equal(shots, Audio.Paths.Count(p => p == "event:/Mecha/Gun"));
            Assert.Same(boss.EndDialogueNpc.Dialogues[0], DialogueManager.Instance.CurrentDialogue);
            Assert.Equal(health, MechaHealth);
            Assert.Same(MechaController.Instance.WaitingState, MechaController.Instance.StateMachine.CurrentState);
        }

        [Fact]
        public void K6_TheAlarmGivesWayToTheMusicAndArrowsPointAtHazardsOffScreen()
        {
            var boss = Level();
            // The level's music starts silent but for the alarm (the pause menu's first selection sounds too).
            Assert.Equal(new[] { Alarm }, Audio.Instances().Where(Playing).Select(i => i.ToString()).Where(p => p.StartsWith("event:/Music")));
            Tap(Next);
            // After the intro the alarm instance is gone from Audio, not merely stopped.
            Assert.Empty(Audio.Instances(Alarm));
            var music = Audio.Instances(Music).Single();
            Assert.True(Playing(music));
            Tap("<Keyboard>/escape");
            // Escape pauses the game: timeScale drops to 0 and the boss music instance is paused
            // along with it.
            Assert.Equal(0f, Time.timeScale);
            Assert.True(music.getPaused(out var paused) == FMOD.RESULT.OK && paused);
            Engine.RunFor(0.3f);
            Click("ResumeButton");
            Assert.Equal(GameState.Gameplay, GameManager.Instance.CurrentState);
            // Resume restores gameplay and unpauses the same music instance.
            Assert.True(music.getPaused(out paused) == FMOD.RESULT.OK && !paused);

            // The mecha stands past the view's left side; a saw thrown at it goes there too.
            MechaController.Instance.transform.position = new Vector3(2f, 0f);
            // The off-screen marker is the first child of HazardCanvas, and it is hidden while
            // nothing is off screen.
            var arrow = (RectTransform)GameObject.Find("HazardCanvas").transform.GetChild(0);
            Assert.False(arrow.gameObject.activeSelf);
            boss.Saws[0].HorizontalDirection = -1;
            boss.Saws[0].StartMoving(new Vector2(8f, 3f));
            Assert.True(RunUntil(() => arrow.gameObject.activeSelf, 1f));
            // The arrow must face 90 degrees on z and sit at anchored x -910, to three decimal
            // places.
            Assert.Equal(90f, arrow.rotation.eulerAngles.z, 3);
            Assert.Equal(-910f, arrow.anchoredPosition.x, 3);
            boss.Saws[0].Hide();
            // One step after Hide is enough for the arrow to go away.
            Engine.Step();
            Assert.False(arrow.gameObject.activeSelf);
        }

        [Fact]
        public void K6_DeathInTheArenaShowsGameOverAndRetryReloadsIt()
        {
            var boss = Battle();
            // Only 1 point of damage, yet the mecha dies, because the InstantDeath damage type
            // kills regardless of the amount.
            MechaController.Instance.HandleDamage(new AttackInfo { DamageAmount = 1, DamageType = DamageType.InstantDeath });
            Engine.RunFor(0.5f);
            Assert.True(GameObject.Find("GameOver").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Show"));
            Click("RetryButton");
            Engine.RunFor(3f);
            Assert.Equal("Boss3Level", SceneManager.CurrentGameScene.name);
            // Retry reloads the same level, and the boss found afterwards is a new object rather
            // than the one from before.
            Assert.NotSame(boss, Object.FindObjectOfType<Boss3Controller>());
        }

        [Fact]
        public void Waiting_ChoosesTheNextMoveByPhaseAndThePreviousState()
        {
            var boss = Battle();
            // After sets the phase and switches through the given state into WaitingState, so
            // WaitingState sees that state as the previous one. It then runs until the boss leaves
            // waiting and returns where it went.
            State After(int phase, State previous)
            {
                boss.Phase = phase;
                boss.StateMachine.ChangeState(previous);
                boss.StateMachine.ChangeState(boss.WaitingState);
                RunUntil(() => StateOf(boss) != boss.WaitingState);
                return StateOf(boss);
            }

            // In phases 1 and 3 the moves alternate: after moving or attract-saws comes the dash,
            // and after the dash or drills comes anticipation. In phase 2, after the cry come the
            // drills.
            Assert.Same(boss.DashState, After(1, boss.MovingState));
            Assert.Same(boss.AnticipationState, After(1, boss.DashState));
            Assert.Same(boss.DrillsState, After(2, boss.BattleCryState));
            Assert.Same(boss.DashState, After(3, boss.AttractSawsState));
            Assert.Same(boss.AnticipationState, After(3, boss.DrillsState));
            // With ShouldChangePhase set, the same phase 3 case that led to anticipation leads to
            // the battle cry instead.
            boss.ShouldChangePhase = true;
            Assert.Same(boss.BattleCryState, After(3, boss.DrillsState));
        }

        [Fact]
        public void Saw_HurtBoxIsOnOnlyWhileTheSawIsOut()
        {
            var boss = Level();
            var saw = boss.Saws[0];
            // Before any throw the saw's hurt box is off.
            Assert.False(saw.Hurtbox.gameObject.activeInHierarchy);
            saw.StartMoving(new Vector2(30f, 3f));
            Assert.True(saw.Hurtbox.gameObject.activeInHierarchy);
            Hit(saw, 19);
            // Nineteen damage leaves the saw flying.
            Assert.True(saw.IsMoving());
            saw.Attract();
            // Calling the saw back turns off both its hurt box and its physics collider.
            Assert.False(saw.Hurtbox.gameObject.activeInHierarchy);
            Assert.False(saw.PhysicsCollider.enabled);

            // Thrown again, it is whole again: 20 damage destroys it.
            saw.StartMoving(new Vector2(30f, 3f));
            Hit(saw, 19);
            // 19 and then 1 make 20, which shows the earlier 19 was cleared by the recall.
            Hit(saw, 1);
            Assert.True(saw.Destroyed);
            Assert.Same(saw.HiddenState, saw.StateMachine.CurrentState);
            Assert.False(saw.Hurtbox.gameObject.activeInHierarchy);
        }

        [Fact]
        public void Drill_HitsTheMechaOnEveryFlight()
        {
            var boss = Level();
            var drill = boss.Drills[0];
            // Each flight should cost exactly 1, so health reads 99 after the first flight and 98
            // after the second.
            foreach (int health in new[] { 99, 98 })
            {
                drill.Eject(new Vector2(16f, 3f), left: true);
                Assert.True(RunUntil(() => drill.StateMachine.CurrentState == drill.HiddenState));
                Assert.Equal(health, MechaHealth);
                // A second of rest between flights lets the drill finish before it is ejected
                // again.
                Engine.RunFor(1f);
            }
        }

        [Fact]
        public void InterruptedCryAndRecallLeaveNoHazardBehind()
        {
            var boss = Battle();
            var (saw, mecha) = (boss.Saws[0], MechaController.Instance);
            // A saw destroyed while the cry's shield is up cuts the cry short: the shield goes with it.
            saw.StartMoving(new Vector2(40f, 3f));
            boss.StateMachine.ChangeState(boss.BattleCryState);
            Engine.RunFor(0.4f);
            // The saw is destroyed 0.4 s into the cry, which sends the boss back to waiting.
            Hit(saw, 20);
            Assert.Same(boss.WaitingState, StateOf(boss));
            // Boss and mecha are placed on the same spot. If anything from the cut cry still did
            // damage, health would fall below 100 within 0.3 s.
            boss.transform.position = mecha.transform.position = new Vector3(30f, 0f);
            Engine.RunFor(0.3f);
            Assert.Equal(100, mecha.Stats.CurrentHealth);

            // A hit past the half of the phase while the saws come back leaves them hidden, not in mid-air.
            saw.StartMoving(new Vector2(40f, 3f));
            boss.StateMachine.ChangeState(boss.AttractSawsState);
            // Eleven damage passes the midpoint of phase 1 while the boss is already recalling the
            // saws.
            Hit(boss, 11);
            Assert.Same(boss.WaitingState, StateOf(boss));
            Assert.Same(saw.HiddenState, saw.StateMachine.CurrentState);
        }
    }
}
