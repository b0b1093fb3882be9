/*
 * Runs the game into the first level or the main menu and checks the pause and game-over menus, UI
 * selection styling and sounds, scene music, a destructible crate, camera follow, HUD shake,
 * afterimages and the level timer. Menus count as shown when their Animator is in a Show state,
 * cameras are judged by the Cinemachine brain's active virtual camera, and sounds by the event
 * paths recorded in Audio. Most tests send input or call game methods, advance time with Engine,
 * then read the result.
 */
using System.Linq;
using Cinemachine;
using Play;
using Stubs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Melretec.EKP.Tests.Game;

namespace Melretec.EKP.Tests
{
    /// <summary>Pause, game over, UI kit, audio, destructibles, cameras and trails: U1–U4, W4, W9, W10.</summary>
    public class MenusCameraAudioTests
    {
        /// <summary>
        /// A panel counts as shown when layer 0 of its Animator is in the state named Show.
        /// </summary>
        private static bool Shown(string panel) =>
            GameObject.Find(panel).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Show");

        /// <summary>
        /// The brain's active virtual camera is cast to Component so its GameObject name can be
        /// read.
        /// </summary>
        private static string LiveCamera => ((Component)CameraManager.Instance.Brain.ActiveVirtualCamera).name;
        private static string ActiveScene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        [Fact]
        public void U1_PauseStopsTimeAndResumeReturnsToPlay()
        {
            NewGame();
            // Clicked during play, this button must leave Level1 loaded; it only acts once the
            // pause menu shows.
            Click("MainMenuButton");
            Assert.Equal("Level1", ActiveScene);

            Tap("<Keyboard>/escape");
            // The state and time scale change at once; the panel's Show animation needs the 0.3 s
            // wait.
            Assert.Equal(GameState.Pause, GameManager.Instance.CurrentState);
            Assert.Equal(0f, Time.timeScale);
            Engine.RunFor(0.3f);
            Assert.True(Shown("PauseMenu"));
            Click("ResumeButton");
            Assert.Equal(GameState.Gameplay, GameManager.Instance.CurrentState);
            Assert.Equal(1f, Time.timeScale);

            // Pausing again while the menu is still hiding keeps the game paused.
            Tap("<Keyboard>/escape");
            // Half a second later the menu must be back in Show, and its MainMenuButton must now
            // load the main menu.
            Engine.RunFor(0.5f);
            Assert.Equal(GameState.Pause, GameManager.Instance.CurrentState);
            Assert.True(Shown("PauseMenu"));
            Click("MainMenuButton");
            Engine.RunFor(3f);
            Assert.Equal("MainMenu", ActiveScene);
        }

        [Fact]
        public void U2_DeathShowsGameOverAndRetryReloadsTheLevel()
        {
            var mecha = NewGame();
            // During play the mecha camera is live; death switches to DieCamera and puts the game
            // in the Menu state.
            Assert.Equal("MechaVirtualCamera", LiveCamera);
            mecha.HandleDamage(new AttackInfo { DamageAmount = 1, DamageType = DamageType.InstantDeath });
            Engine.RunFor(0.5f);
            Assert.Equal(GameState.Menu, GameManager.Instance.CurrentState);
            Assert.Equal("DieCamera", LiveCamera);
            Assert.True(Shown("GameOver"));
            Click("RetryButton");
            Engine.RunFor(3f);
            // Retry reloads the level, so a new mecha instance replaces the old one.
            Assert.NotSame(mecha, MechaController.Instance);
            Assert.Equal(GameState.Gameplay, GameManager.Instance.CurrentState);

            // A second death, on the new mecha, checks the game-over main-menu path.
            MechaController.Instance.HandleDamage(new AttackInfo { DamageAmount = 1, DamageType = DamageType.InstantDeath });
            Engine.RunFor(0.5f);
            Click("GameOverMainMenuButton");
            Engine.RunFor(3f);
            Assert.Equal("MainMenu", ActiveScene);
        }

        [Fact]
        public void U3_PointerSelectsWithSoundStylesAndTheSelectorFollows()
        {
            Boot();
            var canvas = Object.FindObjectOfType<Canvas>();
            // The canvas renders through the camera held by CameraManager.
            Assert.Equal(RenderMode.ScreenSpaceCamera, canvas.renderMode);
            Assert.Same(CameraManager.Instance.Camera, canvas.worldCamera);

            // Pointing at Quit must select it, play the select sound, colour its border as
            // selected and the others as deselected, and move the selector to its height.
            EventSystem.current.Pointer(GameObject.Find("QuitButton"));
            Engine.RunFor(0.5f);
            Assert.Equal("QuitButton", UIManager.CurrentSelectedObject.name);
            Assert.Contains("event:/UI/Select", Audio.Paths);
            Assert.Equal(UISettings.SelectedBorderColor, GameObject.Find("QuitButton").transform.Find("Border").GetComponent<Image>().color);
            Assert.Equal(UISettings.DeselectedBorderColor, GameObject.Find("NewGameButton").transform.Find("Border").GetComponent<Image>().color);
            Assert.Equal(GameObject.Find("QuitButton").transform.position.y, GameObject.Find("Selector").transform.position.y, 1);

            EventSystem.current.Submit();
            Assert.Contains("event:/UI/Submit", Audio.Paths);
            // With no save, clicking Continue plays the fail sound.
            Click("ContinueButton");
            Assert.Contains("event:/UI/SubmitFail", Audio.Paths);

            // The RawImage's UV rect must shift within 0.5 s, so its texture scrolls.
            var scroller = Object.FindObjectOfType<RawImage>();
            var uv = scroller.uvRect.position;
            Engine.RunFor(0.5f);
            Assert.NotEqual(uv, scroller.uvRect.position);

            var group = Object.FindObjectOfType<UIInteractableGroup>();
            // Turning the group off makes every child Selectable non-interactable.
            group.Interactable = false;
            Assert.All(group.GetComponentsInChildren<Selectable>(), s => Assert.False(s.interactable));
        }

        [Fact]
        public void U4_EachSceneSetsItsMusicAndVolumes()
        {
            NewGame();
            // Music events must appear in play order, main menu then Level1, with no main menu
            // instance left and exactly one Level1 instance running.
            var music = Audio.Played.Where(p => p.Path.StartsWith("event:/Music/")).Select(p => p.Path).ToArray();
            Assert.Equal(new[] { "event:/Music/MainMenuMusic", "event:/Music/Level1Music" }, music);
            Assert.Empty(Audio.Instances("event:/Music/MainMenuMusic"));
            Assert.Single(Audio.Instances("event:/Music/Level1Music"));
            Assert.Equal(1f, AudioVcaHandler.GetVolume(AudioVcaHandler.MUSIC));
            // The scene's audio manager sets the music VCA, and the volume reads back to three
            // decimals.
            SceneAudioManager.Current.SetMusicVolume(0.4f);
            Assert.Equal(0.4f, AudioVcaHandler.GetVolume(AudioVcaHandler.MUSIC), 3);
        }

        [Fact]
        public void W4_TheCrateBreaksAtZeroAndStaysBrokenOnReload()
        {
            NewGame();
            var crate = Object.FindObjectOfType<BuildingDestructible>();
            int depleted = 0;
            crate.OnHealthDepleted += () => depleted++;
            // Three hits of 20: the first succeeds without breaking the crate and the third fails
            // on a broken one, so the second takes it to zero, and its health lies above 20 and at
            // most 40.
            var hit = new AttackInfo { DamageAmount = 20, DamageType = DamageType.Bullet };
            Assert.True(crate.HandleDamage(hit).Success);
            Assert.False(crate.IsDestroyed());
            crate.HandleDamage(hit);
            Assert.False(crate.HandleDamage(hit).Success);
            Assert.True(crate.IsDestroyed());
            // The depletion event fires once, even though a hit came after the break.
            Assert.Equal(1, depleted);

            // The crate in the reloaded scene must already be broken, so its broken state outlasts
            // the reload.
            SceneManager.Instance.ReloadCurrentGameScene();
            Engine.RunFor(3f);
            Assert.True(Object.FindObjectOfType<BuildingDestructible>().IsDestroyed());
        }

        [Fact]
        public void W9_TheLiveCameraFollowsTheMechaAndTheHudShakesBackToCentre()
        {
            var mecha = NewGame();
            var brain = CameraManager.Instance.Brain;
            Move(1);
            // After walking 1 s and standing 2.5 s, the brain's x must match the mecha's to one
            // decimal.
            Engine.RunFor(1f);
            Move(0);
            Engine.RunFor(2.5f);
            Assert.Equal(mecha.transform.position.x, brain.transform.position.x, 1);

            var center = GameObject.Find("Center").transform;
            var shaker = Object.FindObjectOfType<Shaker>();
            var start = shaker.transform.position;
            bool done = false;
            // The shake must move the object on the very next step and end back on the centre
            // point.
            shaker.Shake(center.position).OnComplete(() => done = true);
            Engine.Step();
            Assert.NotEqual(start, shaker.transform.position);
            Assert.True(RunUntil(() => done));
            Assert.Equal(center.position, shaker.transform.position);

            // The sine shake of the HUD, placed off its anchor, ends where it was.
            var hud = (RectTransform)shaker.transform;
            // The sine shake is given the centre point, yet the HUD must end at this same anchored
            // position.
            hud.anchoredPosition = new Vector2(-300f, 200f);
            done = false;
            shaker.ShakeSin(center.position).OnComplete(() => done = true);
            Assert.True(RunUntil(() => done));
            Assert.Equal(new Vector2(-300f, 200f), hud.anchoredPosition);
        }

        [Fact]
        public void W10_DashAndTurboLeaveAfterimagesAndTheTimerCountsDown()
        {
            var mecha = NewGame();
            float left = 0;
            // The timer reports the seconds left through its event, and the last value is kept.
            Object.FindObjectOfType<Timer>().OnTimerUpdated += t => left = t;
            Engine.RunFor(0.5f);
            // Shift is held rather than tapped; after 0.2 s the dash trail, read through a field
            // fetched by name, must have at least one active sprite renderer.
            Engine.Press("<Keyboard>/leftShift");
            Engine.RunFor(0.2f);
            Assert.Contains((SpriteRenderer[])mecha.NewVisual.SpritesTrail.Get("spriteRenderers"), r => r.gameObject.activeSelf);
            // Holding right while shift is still held turns on turbo, which shows MechaTrail with
            // active sprites.
            Move(1);
            Engine.RunFor(0.3f);
            Assert.True(mecha.Physics.Turbo);
            Assert.Contains(Object.FindObjectOfType<MechaTrail>().GetComponentsInChildren<SpriteRenderer>(true), r => r.gameObject.activeSelf);
            // About one second of play runs here, so the time left must lie between 290 and 299.5.
            Assert.InRange(left, 290f, 299.5f);
        }
    }
}
