// Stand-in for UnityEngine.SceneManagement: scenes are named containers of root objects. A scene
// is built by the code the host registered under its path (Stubs.Engine.RegisterScene).
using System;
using System.Linq;
using Stubs;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly Engine.SceneData Data;
        internal Scene(Engine.SceneData data) { Data = data; }

        public string name => Data?.Name;
        public string path => Data?.Path;
        public int handle => Data?.Handle ?? 0;
        public int buildIndex => Data is null ? -1 : Array.IndexOf(Engine.ScenePaths, Data.Path);
        public bool isLoaded => Data is not null && Data.Loaded;
        public bool IsValid() => Data is not null;
        public int rootCount => GetRootGameObjects().Length;
        /// <summary>
        /// An invalid scene gives an empty array here, while Unity throws an ArgumentException when
        /// asked for the roots of a scene that is not loaded.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            var data = Data;
            return Engine.LiveObjects().Where(g => data is not null && g.SceneData == data && g.transform.parent is null).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.Data == b.Data;
        public static bool operator !=(Scene a, Scene b) => a.Data != b.Data;
        public bool Equals(Scene other) => Data == other.Data;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
        public override string ToString() => name ?? "(no scene)";
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static int sceneCount => Engine.Scenes.Count;
        public static Scene GetSceneAt(int index) => new Scene(Engine.Scenes[index]);
        public static Scene GetActiveScene() => new Scene(Engine.ActiveScene);
        public static Scene GetSceneByName(string name) => new Scene(Engine.Scenes.FirstOrDefault(s => s.Name == name || s.Path == name));
        public static Scene GetSceneByPath(string path) => new Scene(Engine.Scenes.FirstOrDefault(s => s.Path == path || s.Name == path));

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.Data is null || !scene.Data.Loaded) return false;
            var old = GetActiveScene();
            Engine.ActiveScene = scene.Data;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            Engine.LoadSceneAsync(sceneName, mode, 1);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            Engine.LoadSceneAsync(sceneName, mode, 3);

        public static AsyncOperation UnloadSceneAsync(Scene scene) => Engine.UnloadSceneAsync(scene.Data);
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        internal static void RaiseLoaded(Scene s, LoadSceneMode m) => sceneLoaded?.Invoke(s, m);
        internal static void RaiseUnloaded(Scene s) => sceneUnloaded?.Invoke(s);
        internal static void ClearEvents() { sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }
    }
}
