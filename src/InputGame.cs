/*
 * Tracks which kind of device the player last pressed a button on, and turns derived input
 * components on or off by game state. A single static listener, hooked by the first instance to
 * wake, maps each button press's device to an InputScheme and raises OnInputSchemeChanged when the
 * scheme differs. Each instance listens to game state changes and scene loads. It disables itself
 * before a game scene loads and checks the current state again once the scene has loaded.
 * Subclasses do their work in Enable and Disable, and can report commands through OnAnyInput.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Utilities;
using static UnityEngine.InputSystem.InputAction;

namespace Melretec.EKP
{
    public abstract class InputGame : MonoBehaviour
    {
        #region Public Properties

        public static string CurrentDevice { get; private set; }
        /// <summary>
        /// True for the Keyboard scheme, which also covers mouse presses.
        /// </summary>
        public static bool UsingMouse => CurrentControlScheme == InputScheme.Keyboard;

        public static InputScheme CurrentControlScheme
        {
            get => _currentControlScheme;
            private set
            {
                // Raises OnInputSchemeChanged only on an actual change, so repeated presses on one
                // device raise nothing.
                if (_currentControlScheme == value)
                    return;

                _currentControlScheme = value;
                OnInputSchemeChanged?.Invoke(value);
            }
        }

        public static InputActionAsset ActionsAsset
        {
            get
            {
                // Uses Unity's object truthiness, so if the asset is missing this stays null and
                // the load is tried again on each access.
                if (_actionsAsset)
                    return _actionsAsset;

                _actionsAsset = Resources.Load<InputActionAsset>("Input/InputGameActions");
                return _actionsAsset;
            }
        }

        #endregion

        #region Public Event Handlers

        public static event UnityAction<InputScheme> OnInputSchemeChanged;
        public static event UnityAction<CallbackContext, InputCommand> OnAny;

        #endregion

        #region Public Methods

        public static string GetBindingForAction(InputCommand command)
        {
            // Indexes the action's bindings by the scheme's numeric value, so each action must
            // list its bindings in the same order as the InputScheme values.
            var controlIndex = (int) CurrentControlScheme;
            InputBinding binding = ActionsAsset.FindAction(command.ToString()).bindings[controlIndex];

            return binding.ToDisplayString();
        }

        #endregion

        #region Protected Methods
        
        protected static void OnAnyInput(CallbackContext context, InputCommand command) =>
            OnAny?.Invoke(context, command);

        #endregion
        
        #region Unity Methods

        protected virtual void Awake()
        {
            SceneManager.OnGameSceneLoaded += OnGameSceneLoaded;
            SceneManager.OnBeforeLoadGameScene += OnBeforeLoadGameScene;

            GameManager.Instance.OnStateChanged += ValidateGameState;

            // The device listener is static, so only the first instance to wake registers it;
            // registering again from later instances would add duplicate callbacks.
            if (_onAnyButtonPressCalled)
                return;

            UnityEngine.InputSystem.InputSystem.onAnyButtonPress.Call(OnAnyButtonPress);

            _onAnyButtonPressCalled = true;
        }

        protected virtual void OnDestroy()
        {
            SceneManager.OnGameSceneLoaded -= OnGameSceneLoaded;
            SceneManager.OnBeforeLoadGameScene -= OnBeforeLoadGameScene;

            GameManager.Instance.OnStateChanged -= ValidateGameState;
        }

        #endregion

        #region Private Methods

        private void OnGameSceneLoaded() =>
            ValidateGameState(GameManager.Instance.CurrentState);

        private void OnBeforeLoadGameScene() =>
            Disable();

        private static void OnAnyButtonPress(InputControl control)
        {
            CurrentDevice = control.device.name;
            InputScheme controlScheme;

            // Matches device names by their layout's prefix; any unlisted device counts as a generic
            // Gamepad.
            switch (CurrentDevice)
            {
                case "Keyboard":
                case "Mouse":
                    controlScheme = InputScheme.Keyboard;
                    break;
                case var device when device.StartsWith("DualShock") || device.StartsWith("DualSense"):
                    controlScheme = InputScheme.PlayStation;
                    break;
                case var device when device.StartsWith("Switch"):
                    controlScheme = InputScheme.Switch;
                    break;
                case var device when device.StartsWith("XInput") || device.StartsWith("Xbox"):
                    controlScheme = InputScheme.Xbox;
                    break;
                default:
                    controlScheme = InputScheme.Gamepad;
                    break;
            }

            CurrentControlScheme = controlScheme;
        }

        /// <summary>
        /// Treats state as flags and enables only when every bit of state is also set in
        /// enabledInStates. With enabledInStates = A | B, state B enables and state C disables.
        /// Since _isEnabled starts false, nothing is enabled until a state change or a game scene
        /// load calls this.
        /// </summary>
        private void ValidateGameState(GameState state)
        {
            if ((enabledInStates & state) == state)
            {
                if (!_isEnabled)
                {
                    Enable();
                }

                return;
            }

            if (_isEnabled)
            {
                Disable();
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Overrides should call the base so that _isEnabled stays in step, or ValidateGameState
        /// will skip or repeat calls.
        /// </summary>
        protected virtual void Enable()
        {
            _isEnabled = true;
        }

        protected virtual void Disable()
        {
            _isEnabled = false;
        }

        #endregion

        #region Inspector Fields

        [SerializeField]
        private GameState enabledInStates;

        #endregion

        #region Private Fields

        private static InputActionAsset _actionsAsset;
        private static InputScheme _currentControlScheme;

        private bool _isEnabled;
        
        private static bool _onAnyButtonPressCalled;

        #endregion
    }
}
