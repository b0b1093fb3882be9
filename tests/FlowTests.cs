/*
 * Checks boot and scene flow. Each test starts the player through Game.Boot with a cleared save,
 * drives frames with Engine.Step and Engine.RunFor, and then checks singletons, game state, time
 * scale and scene loading. Parallel runs are turned off because every test resets the same static
 * fields and drives one shared Engine.
 */
using System.Collections.Generic;
using System.Linq;
using Melretec.EKP;
using Play;
using Stubs;
using UnityEngine;
using UnityEngine.Localization.Settings;
using Xunit;
using SceneManager = Melretec.EKP.SceneManager;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Melretec.EKP.Tests
{
    /// <summary>Boot and flow: jobs B1–B4.</summary>
    public class FlowTests
    {
        /// <summary>
        /// Resources.Load returns the same asset object on every call, which lets B4 compare
        /// CurrentGameScene with Assert.Same.
        /// </summary>
        private static GameScene Level1 => Resources.Load<GameScene>("Level1");

        /// <summary>Levels are loaded directly here, so the save starts fresh as for a scene tried in the editor.</summary>
        private static void Boot() => Game.Boot(clearSave: true);

        [Fact]
        public void B1_FirstSceneWakesSingletonsAndPersistentOnesSurviveLoads()
        {
            Boot();
            // The boot is expected to select the "en" locale.
            Assert.Equal("en", LocalizationSettings.SelectedLocale.Identifier.Code);
            var sceneManager = SceneManager.Instance;
            var transition = TransitionPlayer.Instance;
            var menuGameManager = GameManager.Instance;
            var save = Object.FindObjectOfType<SaveManager>();
            // A Unity object converts to false when it is missing or destroyed, so this checks
            // that all five managers exist after the first frame.
            Assert.True(sceneManager && transition && menuGameManager && TimeManager.Instance && save);

            // Three seconds of frames is the allowance for the transition and the load to finish.
            sceneManager.LoadGameScene(Level1);
            Engine.RunFor(3f);
            Assert.Same(sceneManager, SceneManager.Instance);
            Assert.Same(transition, TransitionPlayer.Instance);
            // The menu's GameManager went with its scene, and the level brought its own.
            Assert.False(menuGameManager);
            Assert.True(GameManager.Instance);

            // Back in the main menu, its own copies of the persistent singletons destroy themselves.
            sceneManager.LoadScene(SceneSettings.MainMenuScenePath);
            Engine.RunFor(3f);
            Assert.Same(sceneManager, SceneManager.Instance);
            Assert.Same(transition, TransitionPlayer.Instance);
            // Each Single count shows that the duplicate from the reloaded main menu no longer
            // exists, leaving only the surviving instance.
            Assert.Single(Object.FindObjectsOfType<SceneManager>());
            Assert.Single(Object.FindObjectsOfType<TransitionPlayer>());
            Assert.Same(save, Object.FindObjectOfType<SaveManager>());
            Assert.Single(Object.FindObjectsOfType<SaveManager>());
            // No exception was recorded in any of the frames that were run.
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void B2_GameStateKeepsOneFlagAndItsPrevious()
        {
            Boot();
            var manager = GameManager.Instance;
            var changes = new List<GameState>();
            // Records each change that the manager raises, so ignored assignments show up as
            // missing entries.
            manager.OnStateChanged += changes.Add;
            Assert.Equal(GameState.Menu, manager.CurrentState);

            // Trace: Menu to Gameplay raises once, and setting Gameplay again raises nothing. None
            // and a combined flag are refused, so only Gameplay is recorded and the state stays
            // Gameplay.
            manager.CurrentState = GameState.Gameplay;
            manager.CurrentState = GameState.Gameplay;
            manager.CurrentState = GameState.None;
            manager.CurrentState = GameState.Gameplay | GameState.Pause;
            Assert.Equal(new[] { GameState.Gameplay }, changes);

            // State names are parsed from strings, and an unknown name leaves the state as it was
            // (Pause).
            manager.SetGameState("Pause");
            manager.SetGameState("NoSuchState");
            Assert.Equal(GameState.Pause, manager.CurrentState);
            // Gameplay counts as the previous state because the refused assignments above stored
            // nothing.
            manager.SetToPreviousState();
            Assert.Equal(GameState.Gameplay, manager.CurrentState);
            Assert.Equal(new[] { GameState.Gameplay, GameState.Pause, GameState.Gameplay }, changes);
        }

        [Fact]
        public void B3_TimeScaleSetAtOnceEasedOverRealTimeAndReset()
        {
            Boot();
            var time = TimeManager.Instance;
            // Without a second argument the scale is applied in the same call.
            time.SetScale(0.5f);
            Assert.Equal(0.5f, Time.timeScale);

            // Eases to 0.1. Halfway through it lies between the start value of 0.5 and the target,
            // and after 1.1 s it has reached 0.1 exactly.
            time.SetScale(1f, 0.1f);
            Engine.RunFor(0.5f);
            Assert.InRange(Time.timeScale, 0.1f, 0.5f);
            Engine.RunFor(0.6f);
            Assert.Equal(0.1f, Time.timeScale);

            time.SetScale(1f, 0.2f);
            Engine.RunFor(0.3f);
            // Resetting during an ease must end it, or the ease would leave the scale at 0.2
            // instead of 1.
            time.ResetTimeScale();
            Engine.RunFor(1f);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void B3_ScaleSetAtOnceStopsAnEasedChange()
        {
            Boot();
            TimeManager.Instance.SetScale(1f, 0.5f);
            Engine.RunFor(0.3f);
            // Had the eased change kept running, the scale would be 0.5 after another second
            // rather than 0.
            TimeManager.Instance.SetScale(0f);
            Engine.RunFor(1f);
            Assert.Equal(0f, Time.timeScale);
        }

        [Fact]
        public void B4_GameSceneLoadsThroughLoadingSceneWithProgress()
        {
            Boot();
            var events = new List<string>();
            var progress = new List<float>();
            // Local functions give one delegate each, so the same handlers can be removed again in
            // the finally block.
            void Before() => events.Add("before");
            // Captures the game state and the time scale at the moment the level reports it has
            // loaded.
            void Loaded() => events.Add($"loaded:{GameManager.Instance.CurrentState}:{Time.timeScale}");
            void Completed() => events.Add("completed");
            SceneManager.OnBeforeLoadGameScene += Before;
            SceneManager.OnGameSceneLoaded += Loaded;
            SceneManager.OnTransitionCompleted += Completed;
            SceneManager.Instance.OnProgressUpdated += progress.Add;
            try
            {
                // True means the load started. The time scale drops to 0.01 in the same call.
                Assert.True(SceneManager.Instance.LoadGameScene(Level1, Letter.A));
                Assert.Equal(0.01f, Time.timeScale);
                // While a load is running, both kinds of load request are refused with false.
                Assert.False(SceneManager.Instance.LoadGameScene(Level1));
                Assert.False(SceneManager.Instance.LoadScene(SceneSettings.MainMenuScenePath));
                Engine.RunFor(3f);
            }
            finally
            {
                // The static events are removed even when an assertion inside the try fails.
                SceneManager.OnBeforeLoadGameScene -= Before;
                SceneManager.OnGameSceneLoaded -= Loaded;
                SceneManager.OnTransitionCompleted -= Completed;
            }

            // At load time the state is already Gameplay while time still runs at 0.01, and the
            // transition completes after that.
            Assert.Equal(new[] { "before", "loaded:Gameplay:0.01", "completed" }, events);
            Assert.Equal("Level1", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            // Two scenes stay loaded, and the level is the active one.
            Assert.Equal(2, UnityEngine.SceneManagement.SceneManager.sceneCount);
            Assert.Equal(1f, Time.timeScale);
            Assert.Same(Level1, SceneManager.CurrentGameScene);
            Assert.Equal(Letter.A, SceneManager.Instance.TargetDoorKey);
            Assert.NotEmpty(progress);
            Assert.All(progress, p => Assert.InRange(p, 0f, 1f));
            // OrderBy is stable, so equality with the sorted copy means the progress values never
            // decreased.
            Assert.Equal(progress, progress.OrderBy(p => p));
        }

        [Fact]
        public void B4_ReloadRepeatsTheGameSceneAndPlainLoadClearsIt()
        {
            Boot();
            // A null scene is refused.
            Assert.False(SceneManager.Instance.LoadGameScene(null));
            SceneManager.Instance.LoadGameScene(Level1, Letter.A);
            Engine.RunFor(3f);
            var levelManager = GameManager.Instance;
            SceneManager.Instance.ReloadCurrentGameScene();
            Engine.RunFor(3f);
            // The reload replaced the level's GameManager with a new one in Gameplay, and the door
            // key from the first load carried over.
            Assert.False(levelManager);
            Assert.Equal(GameState.Gameplay, GameManager.Instance.CurrentState);
            Assert.Equal(Letter.A, SceneManager.Instance.TargetDoorKey);

            SceneManager.Instance.LoadScene(SceneSettings.MainMenuScenePath);
            Engine.RunFor(3f);
            Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal(GameState.Menu, GameManager.Instance.CurrentState);
            // A plain scene load clears the current game scene, so the reload below has nothing to
            // repeat and the main menu stays active.
            Assert.Null(SceneManager.CurrentGameScene);
            SceneManager.Instance.ReloadCurrentGameScene();
            Engine.RunFor(1f);
            Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
    }
}
