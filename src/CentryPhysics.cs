/*
 * Wraps the pathfinding components the Centry moves with. States use it to switch path following
 * on or off, set the speed, and set the target.
 */
using Pathfinding;
using UnityEngine;

namespace Melretec.EKP
{
    [RequireComponent(typeof(AIDestinationSetter))]
    [RequireComponent(typeof(AIPath))]
    public sealed class CentryPhysics : BaseEntityPhysics
    {
        private AIDestinationSetter _aiDestinationSetter;
        private AIPath _aiPath;

        /// <summary>
        /// Reports false unconditionally, so base logic never sees the Centry grounded.
        /// </summary>
        public override bool Grounded => false;

        protected override void Awake()
        {
            base.Awake();
            _aiDestinationSetter = GetComponent<AIDestinationSetter>();
            _aiPath = GetComponent<AIPath>();
        }

        protected override void Start()
        {
            base.Start();
            // Path following starts off, so the Centry stays put until a state enables it.
            EnablePathfinding(false);
        }

        public void EnablePathfinding(bool value)
        {
            _aiPath.enabled = _aiPath.canMove = value;
        }

        public void SetSpeed(float speed)
        {
            _aiPath.maxSpeed = speed;
            // Acceleration is twice the speed, so speed 3 gives 6.
            _aiPath.maxAcceleration = speed * 2f;
        }

        public void SetAITarget(Transform target)
        {
            _aiDestinationSetter.target = target;
        }
    }
}
