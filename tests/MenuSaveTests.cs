/*
 * Boots the game at its main menu and checks the menu buttons, locale-driven labels, the quit
 * delay and save round trips. Tests that need a save to survive give Boot a fresh folder under the
 * temp path, play into a level, call Engine.Quit and boot again on the same folder. Tests that
 * pass no folder expect no save at all. SaveManager.SaveData is the shared state read after each
 * boot; it stays null until a new game creates it.
 */
using System;
using System.IO;
using Melretec.EKP;
using Play;
using Stubs;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using Xunit;

namespace Melretec.EKP.Tests
{
    /// <summary>Main menu and save: jobs M1 and M2.</summary>
    public class MenuSaveTests
    {
        /// <summary>
        /// Boot is called with a null folder unless a test passes one.
        /// </summary>
        private static void Boot(string dataDir = null) => Game.Boot(dataDir);
        private static void Click(string name) => Game.Click(name);

        /// <summary>
        /// Both helpers find objects by name with GameObject.Find, which sees only active objects,
        /// so each name must match an active object in the loaded scene.
        /// </summary>
        private static UIButtonText Button(string name) => GameObject.Find(name).GetComponent<UIButtonText>();
        private static string Label(string name) => GameObject.Find(name).GetComponentInChildren<TMPro.TMP_Text>().text;

        [Fact]
        public void M1_NewGameResetsTheSaveAndLoadsTheFirstLevel()
        {
            Boot();
            Assert.Equal("New Game", Label("NewGameButton"));
            // With no save, Continue starts out not interactable.
            Assert.False(Button("ContinueButton").Interactable);

            // New Game creates the save data at once, before the 3 s given to the scene load.
            Click("NewGameButton");
            Assert.NotNull(SaveManager.SaveData);
            Engine.RunFor(3f);
            Assert.Equal("Level1", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal(GameState.Gameplay, GameManager.Instance.CurrentState);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void M1_QuitEndsTheGameAfterItsDelay()
        {
            Boot();
            Click("QuitButton");
            // Quit must not end the game by 0.3 s but must by 0.6 s, so its delay falls between
            // the two.
            Engine.RunFor(0.3f);
            Assert.False(Engine.HasQuit);
            Engine.RunFor(0.3f);
            Assert.True(Engine.HasQuit);
        }

        [Fact]
        public void M1_LabelsFollowTheSelectedLocale()
        {
            Boot();
            // An unknown locale code must change the Quit label, and switching back to en must
            // restore it, so labels update whenever the locale changes.
            LocalizationSettings.SelectedLocale = Locale.CreateLocale("xx");
            Assert.NotEqual("Quit", Label("QuitButton"));
            LocalizationSettings.SelectedLocale = Locale.CreateLocale("en");
            Assert.Equal("Quit", Label("QuitButton"));
        }

        [Fact]
        public void M2_SaveWrittenInALevelContinuesThereOnTheNextRun()
        {
            // A unique folder under the temp path keeps each run's save file apart.
            var dataDir = Path.Combine(Path.GetTempPath(), "EKP-tests", Guid.NewGuid().ToString());
            Boot(dataDir);
            Click("NewGameButton");
            Engine.RunFor(3f);
            // Builds a DialogueItem asset named Key with its slot field set to 2; GetItemName(2)
            // later reads it back by that slot.
            var item = SceneKit.Asset<DialogueItem>("Key", ("slot", 2));
            Assert.True(SaveManager.SaveData.AddItem(item));
            // Adding the same item twice returns false, so duplicates are refused.
            Assert.False(SaveManager.SaveData.AddItem(item));
            SaveManager.SaveData.AddFlag(7);
            // Loading Level1 at door A is expected to write the save that Continue uses after the
            // next boot.
            SceneManager.Instance.LoadGameScene(Resources.Load<GameScene>("Level1"), Letter.A);
            Engine.RunFor(3f);
            Engine.Quit();

            // Booting again on the same folder reads the save back from disk.
            Boot(dataDir);
            Assert.True(SaveManager.SaveData.HasFlag(7));
            Assert.False(SaveManager.SaveData.HasFlag(8));
            Assert.True(SaveManager.SaveData.HasItem(item));
            Assert.Equal("Key", SaveManager.SaveData.GetItemName(2));
            Assert.Null(SaveManager.SaveData.GetItemName(1));
            // Unknown keys fall back: GetBool returns the given default of true, and GetInt
            // returns 0.
            Assert.True(SaveManager.SaveData.GetBool(Guid.NewGuid(), true));
            Assert.Equal(0, SaveManager.SaveData.GetInt(Guid.NewGuid()));
            Assert.True(Button("ContinueButton").Interactable);

            Click("ContinueButton");
            Engine.RunFor(3f);
            Assert.Equal("Level1", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            // Continue restores both the level and the door key A from the save.
            Assert.Equal(Letter.A, SceneManager.Instance.TargetDoorKey);
        }

        [Fact]
        public void M1_ContinueAfterNewGameAndMainMenuLoadsTheLastLevel()
        {
            var dataDir = Path.Combine(Path.GetTempPath(), "EKP-tests", Guid.NewGuid().ToString());
            Boot(dataDir);
            Click("NewGameButton");
            Engine.RunFor(3f);
            // Escape pauses the game, so the pause menu's MainMenuButton can be clicked after 1 s.
            Game.Tap("<Keyboard>/escape");
            Engine.RunFor(1f);
            Click("MainMenuButton");
            Engine.RunFor(3f);
            Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Click("ContinueButton");
            Engine.RunFor(3f);
            Assert.Equal("Level1", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Engine.Quit();

            // After a quit and a fresh boot, Continue still reaches Level1, so the save was kept
            // on disk.
            Boot(dataDir);
            Click("ContinueButton");
            Engine.RunFor(3f);
            Assert.Equal("Level1", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void M2_ContinueWithoutASaveDoesNothing()
        {
            Boot();
            Click("ContinueButton");
            Engine.RunFor(3f);
            // With no folder and no save, Continue leaves SaveData null and stays on the main
            // menu.
            Assert.Null(SaveManager.SaveData);
            Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
    }
}
