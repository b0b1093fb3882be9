// Stand-in for Unity's static services (Time, Debug, Application, Random, Cursor, Screen, Gizmos)
// and the inspector attributes. The host (Stubs.Engine) drives the clocks.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        /// <summary>
        /// The frame's unscaled time here; Unity's realtimeSinceStartup also advances within a
        /// frame.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        /// <summary>
        /// Never resets here, unlike Unity, which restarts it when a scene loads.
        /// </summary>
        public static float timeSinceLevelLoad => time;
        public static int frameCount { get; internal set; }
        public static bool inFixedTimeStep { get; internal set; }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        private static float _timeScale = 1f;
        public static float timeScale
        {
            get => _timeScale;
            set => _timeScale = value < 0 ? throw new ArgumentException("Time.timeScale is out of range.") : value;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Write("", message, null);
        public static void Log(object message, Object context) => Write("", message, context);
        public static void LogWarning(object message) => Write("warning: ", message, null);
        public static void LogWarning(object message, Object context) => Write("warning: ", message, context);
        public static void LogError(object message) => Write("error: ", message, null);
        public static void LogError(object message, Object context) => Write("error: ", message, context);
        public static void LogException(Exception e) => LogException(e, null);
        public static void LogException(Exception e, Object context)
        {
            Stubs.Engine.Exceptions.Add(e);
            Write("exception: ", e, context);
        }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void Break() { }
        /// <summary>
        /// Empty even when UNITY_ASSERTIONS is defined; Unity logs an assertion error when the
        /// condition is false.
        /// </summary>
        [Conditional("UNITY_ASSERTIONS")] public static void Assert(bool condition) { }

        private static void Write(string level, object message, Object context)
        {
            if (Stubs.Engine.Quiet && level != "exception: ") return;
            Console.Error.WriteLine(context is null ? $"{level}{message}" : $"{level}{message} [{context.name}]");
        }
    }

    public enum RuntimePlatform { LinuxPlayer }

    public static class Application
    {
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Unlike Unity's per-application folder, this comes from an environment variable or falls
        /// back to a folder under the temp path. The folder is created on every read.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("EKP_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "EKP");
                System.IO.Directory.CreateDirectory(dir);
                return dir;
            }
        }
        /// <summary>
        /// Only raises a flag for the host, where Unity closes the player; the exit code overload
        /// drops its code.
        /// </summary>
        public static void Quit() => Stubs.Engine.QuitRequested = true;
        public static void Quit(int exitCode) => Quit();
    }

    public static class Random
    {
        internal static System.Random Source = new System.Random();
        public static void InitState(int seed) => Source = new System.Random(seed);
        public static float value => (float)Source.NextDouble();
        /// <summary>
        /// NextDouble stays below 1, so max is never returned, whereas Unity's float Range can
        /// return max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)Source.NextDouble() * (max - min);
        public static int Range(int min, int max) => max <= min ? min : Source.Next(min, max);
        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = value * 2 * Mathf.PI, r = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r);
            }
        }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    #region Attributes (inspector hints: they do nothing here, but SerializeField marks serialized fields)

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeReference : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public abstract class PropertyAttribute : Attribute { }

    public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public sealed class MinAttribute : PropertyAttribute { public MinAttribute(float min) { } }
    public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
    public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type t) { }
        public RequireComponent(Type t0, Type t1) { }
        public RequireComponent(Type t0, Type t1, Type t2) { }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } }

    #endregion
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
