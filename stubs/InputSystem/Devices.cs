// Stand-in for the Input System's devices (UnityEngine.InputSystem.InputSystem): the host presses,
// releases and sets controls by path through Stubs.Engine, and the enabled actions bound to that
// path react at once. Engine.Reset releases everything silently and forgets actions and listeners.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        internal const float PressPoint = 0.5f;
        /// <summary>The enabled actions: the ones a control can reach.</summary>
        internal static readonly List<InputAction> Enabled = new List<InputAction>();
        private static readonly Dictionary<string, object> Held = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, InputControl> Controls = new Dictionary<string, InputControl>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, InputDevice> Devices = new Dictionary<string, InputDevice>(StringComparer.OrdinalIgnoreCase);
        private static readonly List<IObserver<InputControl>> AnyButton = new List<IObserver<InputControl>>();

        static InputSystem()
        {
            Stubs.Engine.OnReset += Reset;
            Stubs.Engine.InputUpdate += () => { foreach (var action in Enabled.ToArray()) action.CheckInitialState(); };
        }

        /// <summary>Each press (or non-zero value) of any control, before the actions see it.</summary>
        public static IObservable<InputControl> onAnyButtonPress { get; } = new AnyButtonPress();

        internal static void Actuate(string path, object value)
        {
            if (string.IsNullOrEmpty(path)) throw new ArgumentException("A control path such as <Keyboard>/space is needed.", nameof(path));
            if (Equals(HeldValue(path), value)) return;
            if (value is null) Held.Remove(path);
            else Held[path] = value;
            var control = Control(path);
            if (value is not null)
            {
                foreach (var observer in AnyButton.ToArray())
                {
                    try { observer.OnNext(control); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
            foreach (var action in Enabled.ToArray())
                if (action.enabled && action.IsBoundTo(path)) action.Change(control, value);
        }

        internal static object HeldValue(string path) => Held.TryGetValue(path, out var value) ? value : null;

        internal static InputControl Control(string path)
        {
            if (Controls.TryGetValue(path, out var control)) return control;
            var parts = Split(path);
            if (!Devices.TryGetValue(parts[0], out var device)) Devices[parts[0]] = device = new InputDevice(parts[0]);
            return Controls[path] = new InputControl(parts[^1], "/" + string.Join("/", parts), device);
        }

        /// <summary>"&lt;Keyboard&gt;/space" as { "Keyboard", "space" }.</summary>
        internal static string[] Split(string path) => path.Replace("<", "").Replace(">", "").Trim('/').Split('/');

        internal static float Magnitude(object value) => value switch
        {
            float f => Mathf.Abs(f),
            Vector2 v => v.magnitude,
            _ => 0f,
        };

        /// <summary>The value as TValue; default when released; a mismatch throws, as Unity does.</summary>
        internal static TValue Read<TValue>(object value, InputAction action, InputControl control) where TValue : struct
        {
            if (value is null) return default;
            if (value is TValue typed) return typed;
            throw new InvalidOperationException(
                $"Cannot read value of type '{typeof(TValue).Name}' from control '{control}' bound to action '{action}' (value type '{value.GetType().Name}')");
        }

        private static void Reset()
        {
            foreach (var action in Enabled.ToArray()) action.Forget();
            Enabled.Clear();
            Held.Clear();
            Controls.Clear();
            Devices.Clear();
            AnyButton.Clear();
        }

        private sealed class AnyButtonPress : IObservable<InputControl>
        {
            public IDisposable Subscribe(IObserver<InputControl> observer)
            {
                AnyButton.Add(observer);
                return new Subscription(() => AnyButton.Remove(observer));
            }
        }

        private sealed class Subscription : IDisposable
        {
            private Action _dispose;
            public Subscription(Action dispose) => _dispose = dispose;
            public void Dispose()
            {
                _dispose?.Invoke();
                _dispose = null;
            }
        }
    }
}

namespace Stubs
{
    public static partial class Engine
    {
        /// <summary>Presses a button control (value 1), e.g. "&lt;Keyboard&gt;/space", "&lt;Gamepad&gt;/buttonSouth".</summary>
        public static void Press(string controlPath) => InputSystem.Actuate(controlPath, 1f);

        /// <summary>Lets go of a control pressed or set.</summary>
        public static void Release(string controlPath) => InputSystem.Actuate(controlPath, null);

        /// <summary>Sets a stick or pointer control, e.g. "&lt;Gamepad&gt;/leftStick", "&lt;Mouse&gt;/position"; zero releases it.</summary>
        public static void SetValue(string controlPath, Vector2 value) =>
            InputSystem.Actuate(controlPath, value == Vector2.zero ? null : (object)value);
    }
}
