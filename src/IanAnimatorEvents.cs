using UnityEngine;
namespace Melretec.EKP
{
    /// <summary>
    /// This is the class that handles all the animation events for the Ian
    /// </summary>
    public sealed class IanAnimatorEvents : MonoBehaviour
    {
        private IanController _controller;
        /// <summary>
        /// The parent is searched first; GetComponentInParent also checks this object, and the ??
        /// fallback compares the result by reference, not with Unity's null check.
        /// </summary>
        private void Awake()
        {
            // These methods are meant to be called from animation events; with no controller
            // found, both would throw.
            if (_controller == null)
                _controller = GetComponentInParent<IanController>() ?? GetComponent<IanController>();
        }
        /// <summary>
        /// Changes the current speed of the physics
        /// </summary>
        /// <param name="speed"> The new speed </param>
        public void ChangeSpeed(float speed) => _controller.Physics.Speed = speed;
        /// <summary>
        /// Multiplies the current speed of the physics
        /// </summary>
        /// <param name="speed"> The new speed </param>
        public void SetSpeedMultiplier(float speed) => _controller.Physics.Speed *= speed;
    }
}
