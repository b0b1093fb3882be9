// The stand-in engine's native side: the frame loop, object lifecycle, coroutines, scene loading
// and destruction. The host (play/ and the tests) drives it with Step and Reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Stubs
{
    public static partial class Engine
    {
        public sealed class SceneData
        {
            private static int _handles;
            public readonly string Path;
            public readonly string Name;
            public readonly int Handle = ++_handles;
            public bool Loaded = true;

            public SceneData(string path)
            {
                Path = path;
                Name = System.IO.Path.GetFileNameWithoutExtension(path);
            }
        }

        private sealed class SceneOp
        {
            public AsyncOperation Operation;
            public int Steps;
            public Action Perform;
        }

        #region State

        /// <summary>Layer names by index, as the project's tag manager would set them.</summary>
        public static string[] LayerNames = DefaultLayers();
        /// <summary>Exceptions thrown by the game's messages and coroutines (logged, as Unity does, and kept).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Silences Debug.Log output (exceptions are still written).</summary>
        public static bool Quiet;
        public static bool QuitRequested;
        public static bool HasQuit { get; private set; }
        /// <summary>Runs after each fixed step's FixedUpdate: the physics step.</summary>
        internal static event Action<float> PhysicsStep;
        /// <summary>Runs at the start of each frame, before its messages: the input update.</summary>
        internal static event Action InputUpdate;
        /// <summary>Each stand-in that keeps static state clears it here.</summary>
        internal static event Action OnReset;

        private static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> StartQueue = new List<MonoBehaviour>();
        private static readonly List<GameObject> Pending = new List<GameObject>();
        private static readonly List<Coroutine> Running = new List<Coroutine>();
        private static readonly List<Object> DestroyQueue = new List<Object>();
        private static readonly List<(Object obj, float at)> DelayedDestroys = new List<(Object, float)>();
        private static readonly List<SceneOp> SceneOps = new List<SceneOp>();
        private static readonly Dictionary<string, Action> Registry = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> Methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static readonly List<SceneData> Scenes = new List<SceneData>();
        internal static SceneData ActiveScene;
        private static SceneData _dontDestroy = new SceneData("DontDestroyOnLoad");
        private static SceneData _building;
        private static int _buildDepth;
        private static float _fixedAccumulator;

        private static string[] DefaultLayers()
        {
            var names = new string[32];
            for (int i = 0; i < 32; i++) names[i] = "";
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
            return names;
        }

        internal static IEnumerable<GameObject> LiveObjects() => Objects.Where(g => !g.destroyed).ToArray();

        /// <summary>Every live game object, in creation order.</summary>
        public static IEnumerable<GameObject> AllObjects => LiveObjects();

        /// <summary>Scene paths in registration order: the build settings' list.</summary>
        public static string[] ScenePaths => Registry.Keys.ToArray();

        #endregion

        #region Host API

        /// <summary>Registers the code that creates a scene's objects (the engine's reading of its scene file).</summary>
        public static void RegisterScene(string path, Action build) => Registry[path] = build;

        /// <summary>
        /// Creates objects as a scene file is read: Awake and OnEnable wait until build ends, so the
        /// serialized values set in build are in place first.
        /// </summary>
        public static void Build(Action build)
        {
            _buildDepth++;
            try { build(); }
            finally { _buildDepth--; }
            if (_buildDepth == 0) Flush();
        }

        /// <summary>Loads a registered scene at once in Single mode, as the player's first scene.</summary>
        public static void LoadFirstScene(string path)
        {
            var op = LoadSceneAsync(path, LoadSceneMode.Single, 0);
            SceneOps.Remove(SceneOps.First(s => s.Operation == op));
            Perform(op, path, LoadSceneMode.Single);
        }

        /// <summary>Runs one frame of dt seconds of real time.</summary>
        public static void Step(float dt = 1f / 60f)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            float scaled = Mathf.Min(dt, Time.maximumDeltaTime) * Time.timeScale;
            Time.deltaTime = scaled;
            Time.time += scaled;
            InputUpdate?.Invoke();

            ProcessSceneOps();
            Flush();
            RunStarts();

            _fixedAccumulator += scaled;
            float fixedDt = Time.fixedDeltaTime;
            while (_fixedAccumulator >= fixedDt - 1e-6f)
            {
                _fixedAccumulator -= fixedDt;
                float time = Time.time, delta = Time.deltaTime;
                Time.fixedTime += fixedDt;
                Time.time = Time.fixedTime;
                Time.deltaTime = fixedDt;
                Time.inFixedTimeStep = true;
                CallAll("FixedUpdate");
                PhysicsStep?.Invoke(fixedDt);
                ResumeCoroutines(typeof(WaitForFixedUpdate));
                Time.inFixedTimeStep = false;
                Time.time = time;
                Time.deltaTime = delta;
            }

            CallAll("Update");
            ResumeCoroutines(null);
            CallAll("LateUpdate");
            ResumeCoroutines(typeof(WaitForEndOfFrame));
            ProcessDestroys();
            if (QuitRequested && !HasQuit) Quit();
        }

        /// <summary>Runs frames.</summary>
        public static void Run(int frames, float dt = 1f / 60f)
        {
            for (int i = 0; i < frames && !HasQuit; i++) Step(dt);
        }

        /// <summary>Runs frames for a span of real time.</summary>
        public static void RunFor(float seconds, float dt = 1f / 60f) => Run(Mathf.CeilToInt(seconds / dt - 1e-4f), dt);

        /// <summary>Ends the run as closing the player does: OnApplicationQuit to every live behaviour.</summary>
        public static void Quit()
        {
            if (HasQuit) return;
            HasQuit = true;
            // Only OnApplicationQuit is sent here and every object stays alive until Reset, unlike
            // Unity, which then disables and destroys the objects, sending OnDisable and
            // OnDestroy.
            foreach (var b in Behaviours.ToArray()) if (b.Live) SendMessage(b, "OnApplicationQuit");
        }

        /// <summary>Destroys every object and clears the stand-in's static state.</summary>
        public static void Reset()
        {
            foreach (var g in Objects.ToArray()) if (!g.destroyed && g.transform.parent is null) DestroyNow(g);
            Objects.Clear();
            Behaviours.Clear();
            StartQueue.Clear();
            Pending.Clear();
            Running.Clear();
            DestroyQueue.Clear();
            DelayedDestroys.Clear();
            SceneOps.Clear();
            Registry.Clear();
            Scenes.Clear();
            ActiveScene = null;
            _dontDestroy = new SceneData("DontDestroyOnLoad");
            _building = null;
            _buildDepth = 0;
            _fixedAccumulator = 0;
            Exceptions.Clear();
            QuitRequested = false;
            HasQuit = false;
            LayerNames = DefaultLayers();
            Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = Time.fixedTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02f;
            Cursor.visible = true;
            Resources.Loaded.Clear();
            UnityEngine.Random.InitState(0);
            UnityEngine.SceneManagement.SceneManager.ClearEvents();
            OnReset?.Invoke();
        }

        #endregion

        #region Lifecycle

        internal static void Register(GameObject g)
        {
            Objects.Add(g);
            g.SceneData = _building ?? ActiveScene ?? NewUntitledScene();
        }

        private static SceneData NewUntitledScene()
        {
            var s = new SceneData("Untitled");
            Scenes.Add(s);
            return ActiveScene = s;
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour mb) Behaviours.Add(mb);
            if (_buildDepth > 0) Pending.Add(c.gameObject);
            else UpdateLife(c);
        }

        internal static void Refresh(GameObject g)
        {
            if (_buildDepth > 0) { Pending.Add(g); return; }
            foreach (var go in g.Walk())
            foreach (var c in go.Components.ToArray())
                UpdateLife(c);
        }

        private static void Flush()
        {
            while (Pending.Count > 0)
            {
                var batch = Pending.Distinct().ToArray();
                Pending.Clear();
                foreach (var g in batch) if (!g.destroyed) Refresh(g);
            }
        }

        /// <summary>Sends Awake, OnEnable and OnDisable as the component's active state changes.</summary>
        private static void UpdateLife(Component c)
        {
            if (c.destroyed || c.gameObject is null) return;
            bool active = c.gameObject.activeInHierarchy;
            if (active && !c.Awoken)
            {
                c.Awoken = true;
                SendMessage(c, "Awake");
                if (c.destroyed) return;
                active = c.gameObject.activeInHierarchy;
            }
            bool want = active && (c is not Behaviour b || b.enabled);
            if (want && !c.Live)
            {
                c.Live = true;
                if (c is MonoBehaviour mb && !mb.Started) StartQueue.Add(mb);
                SendMessage(c, "OnEnable");
            }
            else if (!want && c.Live)
            {
                c.Live = false;
                SendMessage(c, "OnDisable");
            }
            if (!active && c is MonoBehaviour owner)
                foreach (var co in owner.Coroutines.ToArray()) Kill(co);
        }

        private static void RunStarts()
        {
            for (int pass = 0; pass < 10 && StartQueue.Count > 0; pass++)
            {
                var batch = StartQueue.ToArray();
                StartQueue.Clear();
                foreach (var mb in batch)
                {
                    if (!mb.Live || mb.Started || mb.destroyed) continue;
                    mb.Started = true;
                    SendMessage(mb, "Start");
                }
            }
        }

        private static void CallAll(string message)
        {
            foreach (var mb in Behaviours.ToArray())
                if (mb.Live && mb.Started && !mb.destroyed) SendMessage(mb, message);
        }

        internal static void Reparented(GameObject g)
        {
            var scene = g.transform.parent is null ? g.SceneData : g.transform.parent.gameObject.SceneData;
            foreach (var go in g.Walk()) go.SceneData = scene;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            if (g is null) return;
            if (g.transform.parent is not null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            foreach (var go in g.Walk()) go.SceneData = _dontDestroy;
        }

        #endregion

        #region Messages

        /// <summary>Calls a message method by name, public or not, on the object's type or its bases.</summary>
        public static bool SendMessage(object target, string message, params object[] args)
        {
            var method = FindMethod(target.GetType(), message, args.Length);
            if (method is null) return false;
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException, target as Object);
            }
            return true;
        }

        public static bool HasMessage(object target, string message, int parameters = 0) =>
            FindMethod(target.GetType(), message, parameters) is not null;

        private static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            if (Methods.TryGetValue(key, out var m)) return m;
            for (var t = type; t is not null && m is null; t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters && !x.IsGenericMethod);
            }
            return Methods[key] = m;
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine is null) throw new NullReferenceException("routine is null");
            if (!owner || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner?.name}' is inactive!", owner);
                return null;
            }
            var co = new Coroutine(owner, routine);
            owner.Coroutines.Add(co);
            Running.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co)
        {
            if (co is not null && co.Owner == owner) Kill(co);
        }

        private static void Kill(Coroutine co)
        {
            co.Done = true;
            co.Owner.Coroutines.Remove(co);
            Running.Remove(co);
        }

        /// <summary>Runs the coroutine up to its next yield.</summary>
        private static void Advance(Coroutine co)
        {
            while (!co.Done)
            {
                var top = co.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e, co.Owner);
                    Kill(co);
                    return;
                }
                if (co.Done) return;
                if (!moved)
                {
                    co.Stack.Pop();
                    if (co.Stack.Count == 0) Kill(co);
                    continue;
                }
                var y = top.Current;
                co.Waiting = y;
                co.WaitFrame = Time.frameCount;
                switch (y)
                {
                    case CustomYieldInstruction custom:
                        _ = custom.keepWaiting;
                        return;
                    case IEnumerator nested:
                        co.Waiting = null;
                        co.Stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        co.ResumeAt = Time.time + w.Seconds;
                        return;
                    default:
                        return;
                }
            }
        }

        /// <summary>Resumes the coroutines whose wait is over; phase is WaitForFixedUpdate, WaitForEndOfFrame or null (after Update).</summary>
        private static void ResumeCoroutines(Type phase)
        {
            foreach (var co in Running.ToArray())
            {
                if (co.Done) continue;
                if (!co.Owner || !co.Owner.gameObject.activeInHierarchy) { Kill(co); continue; }
                var w = co.Waiting;
                bool later = Time.frameCount > co.WaitFrame;
                bool ready = phase is not null
                    ? w?.GetType() == phase
                    : w switch
                    {
                        WaitForFixedUpdate or WaitForEndOfFrame => false,
                        WaitForSeconds => later && Time.time >= co.ResumeAt,
                        CustomYieldInstruction c => later && !c.keepWaiting,
                        Coroutine other => other.Done,
                        AsyncOperation op => op.isDone,
                        _ => later,
                    };
                if (ready) Advance(co);
            }
        }

        #endregion

        #region Destruction and instantiation

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (!obj || obj.destroyQueued) return;
            if (delay > 0) { DelayedDestroys.Add((obj, Time.time + delay)); return; }
            obj.destroyQueued = true;
            DestroyQueue.Add(obj);
        }

        private static void ProcessDestroys()
        {
            foreach (var d in DelayedDestroys.ToArray())
            {
                if (Time.time < d.at) continue;
                DelayedDestroys.Remove(d);
                QueueDestroy(d.obj, 0);
            }
            while (DestroyQueue.Count > 0)
            {
                var batch = DestroyQueue.ToArray();
                DestroyQueue.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            switch (obj)
            {
                case GameObject g:
                {
                    var all = g.Walk().ToArray();
                    var comps = all.SelectMany(x => x.Components).ToArray();
                    foreach (var c in comps) Disable(c);
                    foreach (var c in comps) if (c.Awoken && !c.destroyed) SendMessage(c, "OnDestroy");
                    foreach (var c in comps) c.destroyed = true;
                    foreach (var x in all) x.destroyed = true;
                    g.transform.parent?.Children.Remove(g.transform);
                    foreach (var x in all) Objects.Remove(x);
                    foreach (var c in comps.OfType<MonoBehaviour>()) Behaviours.Remove(c);
                    break;
                }
                case Transform t:
                    Debug.LogError("Can't destroy Transform component of " + t.name, t);
                    return;
                case Component c:
                    Disable(c);
                    if (c.Awoken) SendMessage(c, "OnDestroy");
                    c.destroyed = true;
                    c.gameObject.Components.Remove(c);
                    if (c is MonoBehaviour mb) Behaviours.Remove(mb);
                    break;
                default:
                    SendMessage(obj, "OnDisable");
                    SendMessage(obj, "OnDestroy");
                    obj.destroyed = true;
                    break;
            }
        }

        private static void Disable(Component c)
        {
            if (c is MonoBehaviour mb) foreach (var co in mb.Coroutines.ToArray()) Kill(co);
            if (!c.Live) return;
            c.Live = false;
            SendMessage(c, "OnDisable");
        }

        internal static Object Instantiate(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                // The copy is sent no Awake or OnEnable here, unlike Unity, where an instantiated
                // ScriptableObject receives both as it is created.
                Serializer.Copy(so, copy, o => o);
                copy.name = so.name + "(Clone)";
                return copy;
            }
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject root = null;
            Build(() =>
            {
                foreach (var g in source.Walk())
                {
                    var clone = new GameObject(g.name, g.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
                    {
                        layer = g.layer,
                        tag = g.tag,
                        _activeSelf = g.activeSelf,
                    };
                    map[g] = clone;
                    map[g.transform] = clone.transform;
                    var t = clone.transform;
                    if (g.transform.parent is not null && map.TryGetValue(g.transform.parent, out var p))
                    {
                        t.SetParent((Transform)p, false);
                    }
                    t.localPosition = g.transform.localPosition;
                    t.localRotation = g.transform.localRotation;
                    t.localScale = g.transform.localScale;
                    if (g.transform is RectTransform rt && t is RectTransform crt)
                    {
                        crt.sizeDelta = rt.sizeDelta;
                        crt.anchorMin = rt.anchorMin;
                        crt.anchorMax = rt.anchorMax;
                        crt.pivot = rt.pivot;
                    }
                    foreach (var c in g.Components.Where(c => c is not Transform))
                    {
                        var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                        cc.gameObject = clone;
                        clone.Components.Add(cc);
                        if (c is Behaviour b) ((Behaviour)cc).enabled = b.enabled;
                        map[c] = cc;
                    }
                    root ??= clone;
                }
                foreach (var pair in map.Where(p => p.Key is Component && p.Key is not Transform).ToArray())
                    Serializer.Copy(pair.Key, pair.Value, o => o is not null && map.TryGetValue(o, out var m) ? m : o);
                foreach (var c in map.Values.OfType<Component>()) Added(c);
                root.name = source.name + "(Clone)";
                if (parent) root.transform.SetParent(parent, false);
                else root.SceneData = ActiveScene ?? root.SceneData;
                if (position.HasValue) root.transform.position = position.Value;
                if (rotation.HasValue) root.transform.rotation = rotation.Value;
                Reparented(root);
            });
            return map[original];
        }

        #endregion

        #region Scenes

        internal static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode, int steps)
        {
            var path = Registry.Keys.FirstOrDefault(p => p == name) ??
                       Registry.Keys.FirstOrDefault(p => System.IO.Path.GetFileNameWithoutExtension(p) == name);
            if (path is null)
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation();
            SceneOps.Add(new SceneOp { Operation = op, Steps = steps, Perform = () => Perform(op, path, mode) });
            return op;
        }

        internal static AsyncOperation UnloadSceneAsync(SceneData scene)
        {
            if (scene is null || !scene.Loaded)
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            var op = new AsyncOperation();
            // This stub also queues the unload of the only loaded scene, unlike Unity, which
            // refuses that with an error and returns null.
            SceneOps.Add(new SceneOp { Operation = op, Steps = 1, Perform = () => { Unload(scene); op.Finish(); } });
            return op;
        }

        /// <summary>Scene operations run one at a time, the first in line advancing each frame.</summary>
        private static void ProcessSceneOps()
        {
            if (SceneOps.Count == 0) return;
            var op = SceneOps[0];
            if (--op.Steps > 0)
            {
                // Progress here rises in fixed steps of 0.45, capped at 0.9, once per frame of
                // waiting, not with real loading work as in Unity: with Steps 3 it reads 0.45,
                // then 0.9, and the scene is built on the third frame.
                op.Operation.progress = Mathf.Min(0.9f, op.Operation.progress + 0.45f);
                return;
            }
            SceneOps.RemoveAt(0);
            op.Perform();
        }

        private static void Perform(AsyncOperation op, string path, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in Scenes.ToArray()) Unload(s);
            }
            var scene = new SceneData(path);
            Scenes.Add(scene);
            if (mode == LoadSceneMode.Single || ActiveScene is null) ActiveScene = scene;
            var previous = _building;
            _building = scene;
            try { Build(Registry[path]); }
            finally { _building = previous; }
            op.Finish();
            UnityEngine.SceneManagement.SceneManager.RaiseLoaded(new Scene(scene), mode);
        }

        private static void Unload(SceneData scene)
        {
            foreach (var g in Objects.Where(g => !g.destroyed && g.SceneData == scene && g.transform.parent is null).ToArray())
                DestroyNow(g);
            scene.Loaded = false;
            Scenes.Remove(scene);
            if (ActiveScene == scene) ActiveScene = Scenes.FirstOrDefault();
            UnityEngine.SceneManagement.SceneManager.RaiseUnloaded(new Scene(scene));
        }

        #endregion
    }
}
