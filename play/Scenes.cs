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

        /// <summary>Registers every scene of the build.</summary>
        public static void Register()
        {
            Engine.RegisterScene(MainMenu, BuildMainMenu);
            Engine.RegisterScene(Loading, () => { });
            Engine.RegisterScene(Level1Managers, BuildManagers);
            Engine.RegisterScene(Level1, () => { });
        }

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
            New<SceneManager>("SceneManager");
            var transition = New<TransitionPlayer>("TransitionPlayer");
            transition.Set("animator", transition.Add<Animator>())
                .Set("defaultTransition", Asset<TransitionSet>("Fade",
                    ("closeState", new AnimatorState("Close", 0.5f)),
                    ("openState", new AnimatorState("Open", 0.5f))));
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
