/*
 * Exposes the Pause action map as one parameterless static event and registers the component as
 * Instance through Singleton.Make in Awake. The shared action set is created once and then reused.
 */
using UnityEngine.InputSystem;
using UnityEngine.Events;

namespace Melretec.EKP
{
    public sealed class InputPause : InputGame
    {
        private static InputGameActions _pauseActions;
        private static InputPause _instance;

        public static event UnityAction OnPausePerformed;

        public static InputPause Instance => _instance;

        protected override void Awake()
        {
            base.Awake();

            Singleton.Make(ref _instance, this);
            
            if (_pauseActions is null)
            {
                _pauseActions = new InputGameActions();
            }
        }

        protected override void Enable()
        {
            base.Enable();
            
            _pauseActions.Pause.Enable();

            // Only performed is bound, so each press raises OnPausePerformed once and listeners
            // receive no context. OnAnyInput still receives the input, tagged Pause.
            _pauseActions.Pause.Pause.performed += PauseAction;
        }
        
        protected override void Disable()
        {
            base.Disable();
            
            _pauseActions.Pause.Pause.performed -= PauseAction;
            _pauseActions.Pause.Disable();
        }

        private static void PauseAction(InputAction.CallbackContext context)
        {
            OnPausePerformed?.Invoke();
            OnAnyInput(context, InputCommand.Pause);
        }
    }
}
