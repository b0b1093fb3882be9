using UnityEngine;
using UnityEngine.Events;

namespace Melretec.EKP
{
    /// <summary>
    /// The cabin of an elevator: moves straight to a stop at its speed, then reports the stop
    /// reached.
    /// </summary>
    public sealed class Elevator : MonoBehaviour
    {
        public enum State
        {
            Idle,
            Moving
        }

        [Tooltip("Units per second.")]
        [SerializeField] private float speed = 2f;

        private Transform _stop;

        public State CurrentState { get; private set; }

        /// <summary>
        /// Raised once the cabin is at the stop given to Move.
        /// </summary>
        public event UnityAction stopReached;

        public void Move(Transform stop)
        {
            _stop = stop;
            CurrentState = State.Moving;
        }

        /// <summary>
        /// Moves in physics steps, so what stands on the cabin is carried by its ground checks.
        /// </summary>
        private void FixedUpdate()
        {
            if (CurrentState != State.Moving) return;

            transform.position = Vector3.MoveTowards(transform.position, _stop.position, speed * Time.fixedDeltaTime);
            if (transform.position != _stop.position) return;

            CurrentState = State.Idle;
            stopReached?.Invoke();
        }
    }
}
