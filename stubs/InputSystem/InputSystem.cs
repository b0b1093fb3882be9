// Stand-in for Unity's Input System package (UnityEngine.InputSystem): action assets read from the
// .inputactions JSON, maps, actions and their callbacks, bindings and the any-button observable.
// The devices are the host's: Stubs.Engine.Press, Release and SetValue (Devices.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }

    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    /// <summary>An .inputactions asset: action maps, each with its actions and their bindings.</summary>
    public sealed class InputActionAsset : ScriptableObject
    {
        private readonly List<InputActionMap> _maps = new List<InputActionMap>();
        private string _json;

        public static InputActionAsset FromJson(string json)
        {
            var root = JsonNode.Parse(json, documentOptions: new JsonDocumentOptions
                { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }).AsObject();
            var asset = CreateInstance<InputActionAsset>();
            // The text is kept so that ToJson returns it unchanged; Unity's ToJson instead writes
            // the asset out from its current maps.
            asset._json = json;
            asset.name = (string)root["name"] ?? "";
            foreach (var m in root["maps"]?.AsArray() ?? new JsonArray())
            {
                var map = new InputActionMap((string)m["name"]);
                foreach (var a in m["actions"]?.AsArray() ?? new JsonArray())
                {
                    var type = Enum.Parse<InputActionType>((string)a["type"] ?? "Value", true);
                    map.Actions.Add(new InputAction((string)a["name"], type, (string)a["expectedControlType"], map));
                }
                foreach (var b in m["bindings"]?.AsArray() ?? new JsonArray())
                {
                    var binding = new InputBinding((string)b["path"], (string)b["action"], (string)b["groups"]);
                    // A binding whose action is not in its map is dropped here; Unity keeps it in
                    // the map's bindings, bound to no action.
                    map.FindAction(binding.action)?.Bindings.Add(binding);
                }
                asset._maps.Add(map);
            }
            return asset;
        }

        /// <summary>The JSON text the asset was read from.</summary>
        public string ToJson() => _json;

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            var map = _maps.FirstOrDefault(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase));
            if (map is null && throwIfNotFound) throw new ArgumentException($"Cannot find action map '{nameOrId}' in '{name}'");
            return map;
        }

        /// <summary>"Action" (the first map that has it) or "Map/Action".</summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            if (actionNameOrId is null) throw new ArgumentNullException(nameof(actionNameOrId));
            // Maps and actions are found by name only in this stub; Unity also accepts their IDs,
            // which this stub never reads from the JSON.
            int slash = actionNameOrId.IndexOf('/');
            var action = slash >= 0
                ? FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1))
                : _maps.Select(m => m.FindAction(actionNameOrId)).FirstOrDefault(a => a is not null);
            if (action is null && throwIfNotFound) throw new ArgumentException($"Cannot find action '{actionNameOrId}' in '{name}'");
            return action;
        }

        public void Enable() { foreach (var m in _maps) m.Enable(); }
        public void Disable() { foreach (var m in _maps) m.Disable(); }
    }

    public sealed class InputActionMap
    {
        internal readonly List<InputAction> Actions = new List<InputAction>();

        internal InputActionMap(string name) => this.name = name;

        public string name { get; }
        public IReadOnlyList<InputAction> actions => Actions;
        public bool enabled => Actions.Any(a => a.enabled);

        public void Enable() { foreach (var a in Actions) a.Enable(); }
        public void Disable() { foreach (var a in Actions) a.Disable(); }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            var action = Actions.FirstOrDefault(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));
            if (action is null && throwIfNotFound) throw new ArgumentException($"Cannot find action '{actionNameOrId}' in map '{name}'");
            return action;
        }

        public override string ToString() => name;
    }

    /// <summary>
    /// Reacts at once to its bound controls while enabled: a Button starts and performs on press
    /// and cancels on release; a Value starts when actuated, performs on each change and cancels
    /// back at zero; a PassThrough performs on each change.
    /// </summary>
    public sealed class InputAction
    {
        internal readonly List<InputBinding> Bindings = new List<InputBinding>();
        private readonly InputActionMap _map;
        private object _value;
        private InputControl _control;

        internal InputAction(string name, InputActionType type, string expectedControlType, InputActionMap map)
        {
            this.name = name;
            this.type = type;
            this.expectedControlType = expectedControlType;
            _map = map;
        }

        public string name { get; }
        public InputActionType type { get; }
        public string expectedControlType { get; }
        public IReadOnlyList<InputBinding> bindings => Bindings;
        public InputActionPhase phase { get; private set; }
        public bool enabled => phase != InputActionPhase.Disabled;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        private bool InProgress => phase == InputActionPhase.Started || phase == InputActionPhase.Performed;

        public void Enable()
        {
            if (enabled) return;
            phase = InputActionPhase.Waiting;
            InputSystem.Enabled.Add(this);
        }

        /// <summary>
        /// Unity's initial state check, at the input update after Enable: a Value action that has seen
        /// no control since (only then is its control null) starts from a bound control already held.
        /// </summary>
        internal void CheckInitialState()
        {
            if (type == InputActionType.Value && _control is null) Change(null, null);
        }

        /// <summary>An action in progress is canceled first, as Unity does.</summary>
        public void Disable()
        {
            if (!enabled) return;
            if (InProgress) Raise(canceled, InputActionPhase.Canceled, null);
            Forget();
        }

        /// <summary>Disabled without callbacks (Engine.Reset).</summary>
        internal void Forget()
        {
            phase = InputActionPhase.Disabled;
            _value = null;
            _control = null;
            InputSystem.Enabled.Remove(this);
        }

        public TValue ReadValue<TValue>() where TValue : struct => InputSystem.Read<TValue>(_value, this, _control);
        public bool IsPressed() => InputSystem.Magnitude(_value) >= InputSystem.PressPoint;

        /// <summary>
        /// A control reaches an action only when its path text matches a binding exactly, ignoring
        /// case: pressing "&lt;DualShockGamepad&gt;/buttonSouth" does not trigger a
        /// "&lt;Gamepad&gt;/buttonSouth" binding. Unity resolves bindings to the controls of
        /// derived layouts, usages and wildcards.
        /// </summary>
        internal bool IsBoundTo(string path) =>
            Bindings.Any(b => string.Equals(b.path, path, StringComparison.OrdinalIgnoreCase));

        /// <summary>A bound control changed to value (null: released).</summary>
        internal void Change(InputControl control, object value)
        {
            if (value is null)
            {
                if (control != _control) return;
                // Another bound control still held takes over.
                foreach (var b in Bindings)
                {
                    var held = InputSystem.HeldValue(b.path);
                    if (held is null) continue;
                    control = InputSystem.Control(b.path);
                    value = held;
                    break;
                }
            }
            _control = control;
            if (value is null)
            {
                _value = null;
                if (!InProgress) return;
                // A released pass-through action also lands here and is canceled with no value;
                // Unity instead performs it again with its default value.
                Raise(canceled, InputActionPhase.Canceled, null);
                if (enabled) phase = InputActionPhase.Waiting;
                return;
            }
            bool wasInProgress = InProgress, changed = !Equals(_value, value);
            _value = value;
            if (type == InputActionType.PassThrough)
            {
                Raise(performed, InputActionPhase.Performed, value);
                return;
            }
            if (!wasInProgress)
            {
                Raise(started, InputActionPhase.Started, value);
                if (!enabled) return;
            }
            if (wasInProgress && (type == InputActionType.Button || !changed)) return;
            Raise(performed, InputActionPhase.Performed, value);
            if (enabled && type == InputActionType.Value) phase = InputActionPhase.Started;
        }

        /// <summary>Each listener is called on its own; an exception is logged, as Unity does.</summary>
        private void Raise(Action<CallbackContext> handlers, InputActionPhase to, object value)
        {
            phase = to;
            if (handlers is null) return;
            var context = new CallbackContext(this, _control, to, value);
            foreach (Action<CallbackContext> handler in handlers.GetInvocationList())
            {
                try { handler(context); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        public override string ToString() => _map is null ? name : $"{_map.name}/{name}";

        public readonly struct CallbackContext
        {
            private readonly object _value;

            internal CallbackContext(InputAction action, InputControl control, InputActionPhase phase, object value)
            {
                this.action = action;
                this.control = control;
                this.phase = phase;
                _value = value;
            }

            public InputAction action { get; }
            public InputControl control { get; }
            public InputActionPhase phase { get; }
            public bool started => phase == InputActionPhase.Started;
            public bool performed => phase == InputActionPhase.Performed;
            public bool canceled => phase == InputActionPhase.Canceled;

            public TValue ReadValue<TValue>() where TValue : struct => InputSystem.Read<TValue>(_value, action, control);
            public bool ReadValueAsButton() => InputSystem.Magnitude(_value) >= InputSystem.PressPoint;

            public override string ToString() => $"{{ action={action} phase={phase} control={control} }}";
        }
    }

    public struct InputBinding
    {
        private static readonly string[] PadControls =
            { "buttonSouth", "buttonEast", "buttonWest", "buttonNorth", "leftShoulder", "rightShoulder", "leftTrigger", "rightTrigger", "start", "select" };
        private static readonly Dictionary<string, string[]> PadNames = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            ["DualShockGamepad"] = new[] { "Cross", "Circle", "Square", "Triangle", "L1", "R1", "L2", "R2", "Options", "Share" },
            ["SwitchProControllerHID"] = new[] { "B", "A", "Y", "X", "L", "R", "ZL", "ZR", "Plus", "Minus" },
            ["XInputController"] = new[] { "A", "B", "X", "Y", "LB", "RB", "LT", "RT", "Menu", "View" },
        };

        public InputBinding(string path, string action = null, string groups = null)
        {
            this.path = path;
            this.action = action;
            this.groups = groups;
        }

        public string path { get; set; }
        public string action { get; set; }
        public string groups { get; set; }

        /// <summary>
        /// The control's short name: the pad's own label where it has one ("Cross", "A"), else its
        /// name in words ("&lt;Keyboard&gt;/space" is "Space", "&lt;Gamepad&gt;/buttonSouth" "Button South").
        /// </summary>
        public string ToDisplayString()
        {
            if (string.IsNullOrEmpty(path)) return "";
            var parts = InputSystem.Split(path);
            var control = parts[^1];
            int index = Array.FindIndex(PadControls, c => string.Equals(c, control, StringComparison.OrdinalIgnoreCase));
            // Pad labels come from this fixed table for three layouts only; Unity's
            // ToDisplayString takes them from each device's layout and also accepts display
            // options, which this stub lacks.
            if (parts.Length == 2 && index >= 0 && PadNames.TryGetValue(parts[0], out var names)) return names[index];
            var words = new StringBuilder(control.Length + 4);
            foreach (char c in control)
            {
                if (char.IsUpper(c) && words.Length > 0) words.Append(' ');
                words.Append(words.Length == 0 ? char.ToUpperInvariant(c) : c);
            }
            return words.ToString();
        }

        public override string ToString() => $"{action}:{path}";
    }

    public class InputControl
    {
        private readonly InputDevice _device;

        internal InputControl(string name, string path, InputDevice device)
        {
            this.name = name;
            this.path = path;
            _device = device;
        }

        public string name { get; }
        public string path { get; }
        public InputDevice device => _device ?? (InputDevice)this;

        public override string ToString() => path;
    }

    /// <summary>A device named after its layout ("Keyboard", "Mouse", "Gamepad", "DualShockGamepad").</summary>
    public class InputDevice : InputControl
    {
        internal InputDevice(string name) : base(name, "/" + name, null) { }
    }
}

namespace UnityEngine.InputSystem.Utilities
{
    public static class Observable
    {
        public static IDisposable Call<TValue>(this IObservable<TValue> source, Action<TValue> action) =>
            source.Subscribe(new CallObserver<TValue>(action));

        private sealed class CallObserver<TValue> : IObserver<TValue>
        {
            private readonly Action<TValue> _action;
            public CallObserver(Action<TValue> action) => _action = action;
            public void OnNext(TValue value) => _action(value);
            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }
    }
}
