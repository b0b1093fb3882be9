using UnityEngine.Events;

namespace Melretec
{
    /// <summary>
    /// A state of a StateMachine. The machine calls Start on entry and End on exit; the owner
    /// passes on its Update, FixedUpdate and LateUpdate.
    /// </summary>
    public class State
    {
        protected StateMachine stateMachine;

        /// <summary>
        /// Raised by Start, so states that override Start raise it when they call base.Start().
        /// </summary>
        public event UnityAction OnStart;

        public State(StateMachine stateMachine) => this.stateMachine = stateMachine;

        /// <summary>
        /// The state the machine left for the current one.
        /// </summary>
        public State PreviousState => stateMachine?.PreviousState;

        public virtual void Start() => OnStart?.Invoke();
        public virtual void End() { }
        public virtual void Update() { }
        public virtual void FixedUpdate() { }
        public virtual void LateUpdate() { }

        protected void ChangeState(State next) => stateMachine.ChangeState(next);
    }
}
