// The host's scene files: for each scene path, the code that creates its objects with the values
// the scene would give them. Stubs.Engine runs it when the game loads that scene.
using Melretec;
using Melretec.EKP;
using Stubs;
using UnityEngine;
using UnityEngine.Localization;
using static Play.SceneKit;

namespace Play
{
    public static class Scenes
    {
        public const string MainMenu = "Assets/Scenes/MainMenu.unity";
        public const string Loading = "Assets/Scenes/Loading.unity";
        public const string Level1Managers = "Assets/Scenes/Level1/Level1_Managers.unity";
        public const string Level1 = "Assets/Scenes/Level1/Level1.unity";
        public const string Level2Managers = "Assets/Scenes/Level2/Level2_Managers.unity";
        public const string Level2 = "Assets/Scenes/Level2/Level2.unity";
        public const string Boss3LevelManagers = "Assets/Scenes/Boss3Level/Boss3Level_Managers.unity";
        public const string Boss3Level = "Assets/Scenes/Boss3Level/Boss3Level.unity";

        /// <summary>Registers every scene of the build.</summary>
        public static void Register()
        {
            // The project's layers (tag manager).
            Engine.LayerNames[6] = "Ground";
            Engine.LayerNames[7] = "Player";
            Engine.LayerNames[8] = "Enemy";
            Engine.LayerNames[9] = "PlayerHurtBox";
            Engine.LayerNames[10] = "EnemyHurtBox";
            // The collision matrix: enemies' bodies (saws, drills) pass through the player's; hit boxes do the harm.
            Physics2D.IgnoreLayerCollision(7, 8);
            Engine.LayerNames[(int)FollowerController.LayersDirectory.Follower] = "Follower";
            Engine.LayerNames[(int)FollowerController.LayersDirectory.Entity] = "Entity";
            Engine.LayerNames[13] = "Platform";
            Engine.LayerNames[14] = "Stairs";
            Engine.LayerNames[15] = "StairTop";

            Engine.RegisterScene(MainMenu, BuildMainMenu);
            Engine.RegisterScene(Loading, () => { });
            Engine.RegisterScene(Level1Managers, () =>
            {
                BuildManagers();
                Play.Level1.BuildManagers();
            });
            Engine.RegisterScene(Level1, Play.Level1.Build);
            Engine.RegisterScene(Level2Managers, () =>
            {
                BuildManagers();
                OnFootLevel.BuildManagers();
            });
            Engine.RegisterScene(Level2, OnFootLevel.Build);
            Engine.RegisterScene(Boss3LevelManagers, () =>
            {
                BuildManagers();
                Play.Boss3Level.BuildManagers();
            });
            Engine.RegisterScene(Boss3Level, Play.Boss3Level.Build);
        }

        /// <summary>The main menu's SaveManager starts from fresh data (its inspector option), for trying a game scene directly.</summary>
        public static bool ClearSave;

        /// <summary>Resets the engine, registers the scenes and loads the first one, as the player starts.</summary>
        public static void Boot()
        {
            Engine.Reset();
            Register();
            Engine.LoadFirstScene(MainMenu);
        }

        private static void BuildMainMenu()
        {
            New<GameSetup>("GameSetup").Set("initialLocale", Locale.CreateLocale("en"));
            BuildManagers(GameState.Menu);
            New<SaveManager>("SaveManager").Set("clearDataOnAwake", ClearSave);
            New<SceneManager>("SceneManager");
            var transition = New<TransitionPlayer>("TransitionPlayer");
            transition.Set("animator", transition.Add<Animator>())
                .Set("defaultTransition", Asset<TransitionSet>("Fade",
                    ("closeState", new AnimatorState("Close", 0.5f)),
                    ("openState", new AnimatorState("Open", 0.5f))));
            Ui.Camera("MainMenuCamera");
            var canvas = Ui.Canvas("MainMenuMusic");
            Ui.Background(canvas.transform);
            var loader = New<GameSceneLoader>("NextGameSceneLoader").Set("gameScene", Resources.Load<GameScene>("Level1"));
            var menu = Ui.Panel<UIMainMenu>("MainMenu", canvas.transform, shown: true).Set("nextGameSceneLoader", loader);
            Ui.Buttons(menu, ("newGame", "new_game"), ("continue", "continue"), ("settings", "settings"), ("quit", "quit"));
        }

        /// <summary>The managers that each scene set holds for itself.</summary>
        private static void BuildManagers() => BuildManagers(GameState.None);

        private static void BuildManagers(GameState initialState)
        {
            New<GameManager>("GameManager").Set("initialState", initialState);
            New<TimeManager>("TimeManager").Set("defaultCurve", AnimationCurve.Linear(0, 1, 1, 0));
        }
    }
}
