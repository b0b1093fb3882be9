using UnityEngine.Events;

namespace Melretec
{
    /// <summary>
    /// Holds the current state and switches between states.
    /// </summary>
    public class StateMachine
    {
        public State CurrentState { get; private set; }
        public State PreviousState { get; private set; }

        /// <summary>
        /// Raised after the new state has started.
        /// </summary>
        public event UnityAction<State> OnStateChanged;

        /// <summary>
        /// Sets the first state and starts it.
        /// </summary>
        public void Initialize(State first)
        {
            CurrentState = first;
            first.Start();
        }

        /// <summary>
        /// Ends the current state and starts the next one at once. Changing to the current state
        /// ends and starts it again.
        /// </summary>
        public void ChangeState(State next)
        {
            CurrentState?.End();
            PreviousState = CurrentState;
            CurrentState = next;
            next.Start();
            OnStateChanged?.Invoke(next);
        }

        /// <summary>
        /// Drops the states, so nothing runs any more.
        /// </summary>
        public void Kill()
        {
            CurrentState = null;
            PreviousState = null;
        }
    }
}
