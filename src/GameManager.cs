using UnityEngine;
using UnityEngine.Events;

namespace Melretec.EKP
{
    /// <summary>
    /// This classes manages the game state.
    /// This class is a singleton.
    /// </summary>
    public sealed class GameManager : MonoBehaviour
    {
        #region Variables

        private static GameManager _instance;

        [Tooltip("The initial state of the game is set to currentState on Start.")] [SerializeField]
        private GameState initialState;

        private GameState _currentState;
        private GameState _previousState;

        #endregion

        #region Properties

        /// <summary>
        /// Singleton global instance.
        /// </summary>
        public static GameManager Instance => _instance;

        #endregion

        #region Events

        /// <summary>
        /// Invoked when the current state is changed.
        /// </summary>
        public event UnityAction<GameState> OnStateChanged;

        /// <summary>
        /// The current state of the game.
        /// </summary>
        public GameState CurrentState
        {
            get => _currentState;
            set
            {
                // None and the current value are ignored, so OnStateChanged fires only on a real
                // change.
                if (value == _currentState || value == GameState.None) return;
                // Accepts single flags only. x & (x - 1) clears the lowest set bit, so the result
                // is zero only for a power of two. For example, 4 & 3 = 0 is accepted, while 6 & 5
                // = 4 is rejected.
                if (((int)value & ((int)value - 1)) != 0) return;
                _previousState = _currentState;
                _currentState = value;
                OnStateChanged?.Invoke(_currentState);
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Awake is called when the script instance is being loaded.
        /// </summary>
        private void Awake() => Singleton.Make(ref _instance, this);

        /// <summary>
        /// Start is called before the first frame update.
        /// </summary>
        private void Start()
        {
            if (initialState == GameState.None) return;
            // CurrentState is assigned first, then _previousState is overwritten with
            // initialState. Returning to the previous state therefore lands on the initial state.
            _previousState = CurrentState = initialState;
        }

        /// <summary>
        /// Returns true if the initialState is a single state (not None or a mix).
        /// </summary>
        private bool StateIsSingle() => Bitmask.HasOneFlag((int)initialState);

        /// <summary>
        /// Sets the game state to the previous one.
        /// </summary>
        public void SetToPreviousState() => CurrentState = _previousState;

        /// <summary>
        /// Takes an enum member name. Parsing is case-sensitive, and numeric strings also parse;
        /// the setter still rejects mixed or None values.
        /// </summary>
        public void SetGameState(string stateName)
        {
            if (System.Enum.TryParse(stateName, out GameState state)) CurrentState = state;
            else Debug.LogWarning($"The state {stateName} does not exist.", this);
        }

        public override string ToString() => $"State: {{ Current:{CurrentState}, Previous:{_previousState} }}";

        #endregion
    }
}
