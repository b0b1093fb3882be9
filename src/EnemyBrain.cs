/*
 * Decides which state a drone's controller enters. On Start it registers itself with the
 * controller and, one frame later, starts the unaware behaviour unless the drone has already
 * noticed the mecha. Update watches for the mecha within awareDistance with no obstacle in
 * between, then switches to the aware state. States report back through the On...Finished methods,
 * which route to a cooldown, the aware behaviour or the unaware one. EvaluateAttack picks which
 * attack wind-up starts.
 */
using System.Collections;
using UnityEngine;

namespace Melretec.EKP
{
    public class EnemyBrain : MonoBehaviour
    {
        [SerializeField]
        protected CentryController controller;
        [SerializeField]
        protected LayerMask obstaclesLayerMask;
        [SerializeField]
        protected UnawareBehaviour unawareBehaviour;
        [SerializeField]
        protected AwareBehaviour awareBehaviour;
        [SerializeField]
        protected float awareDistance;
        [Header("Attacks")]
        [SerializeField]
        protected float minAttackDelay;
        [SerializeField]
        protected float maxAttackDelay;
        [Header("Range attack")]
        [SerializeField]
        protected bool isRangeAttackEnabled;
        [SerializeField]
        protected float rangeAttackDistance;
        [Header("Melee attack")]
        [SerializeField]
        protected bool isMeleeAttackEnabled;
        [SerializeField]
        protected float meleeAttackDistance;
        [SerializeField]
        protected float movementCooldownAfterAttack;
        [SerializeField]
        protected bool isKamikaze;
        public bool IsKamikaze => isKamikaze;

        /// <summary>
        /// Only ever set to true, by line of sight or by finishing a damage reaction.
        /// </summary>
        public bool isAware { get; private set; }

        private void Start()
        {
            // The controller must know its brain before any state calls back into it.
            controller.SetBrain(this);
            StartCoroutine(StartEnumerator());
        }

        private void Update()
        {
            // Awareness needs the player within awareDistance and a clear line of sight. A dying
            // drone notices nothing.
            if (!isAware && controller.StateMachine.CurrentState != controller.DieState)
            {
                if (controller.DistanceToMecha <= awareDistance)
                {
                    Vector2 directionToCheck = (MechaController.Instance.Center - controller.Center);
                    float distance = directionToCheck.magnitude;
                    // The ray runs from the drone to the mecha for exactly their distance, so only
                    // obstacles between the two block awareness.
                    RaycastHit2D hit = Physics2D.Raycast(controller.Center, directionToCheck, distance, obstaclesLayerMask);

                    if (hit.collider == null)
                    {
                        isAware = true;
                        ChangeControllerState(controller.AwareState);
                    }
                }
            }
        }

        protected void OnDrawGizmos()
        {
            // Resets the gizmo matrix so the rings are drawn in world space at true radius,
            // unaffected by any earlier matrix.
            Gizmos.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector2.one);

            Vector3 pos = transform.position;
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(pos, awareDistance);

            if (isRangeAttackEnabled)
            {
                Gizmos.color = new Color(1, 0.5f, 0, 1);
                Gizmos.DrawWireSphere(pos, rangeAttackDistance);
            }
            if (isMeleeAttackEnabled)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawWireSphere(pos, meleeAttackDistance);
            }
        }

        /// <summary>
        /// Melee is checked first, so when both attacks are ready and enabled the melee wind-up
        /// wins. If neither applies, the state is left unchanged.
        /// </summary>
        public void EvaluateAttack(bool isReadyForRangeAttack, bool isReadyForMeleeAttack)
        {
            if (isReadyForMeleeAttack && isMeleeAttackEnabled)
            {
                ChangeControllerState(controller.MeleeAnticipationState);
                return;
            }

            if (isReadyForRangeAttack && isRangeAttackEnabled)
            {
                ChangeControllerState(controller.RangeAttackAnticipationState);
                return;
            }
        }

        public void OnMeleeAttackFinished()
        {
            OnAttackFinished();
        }

        public void OnRangeAttackFinished()
        {
            OnAttackFinished();
        }

        public void OnAttackFinished()
        {
            // The cooldown state divides by its duration, so it is set before entering; a zero or
            // negative value skips the cooldown.
            if (movementCooldownAfterAttack > 0)
            {
                controller.CooldownState.duration = movementCooldownAfterAttack;
                ChangeControllerState(controller.CooldownState);
            }
            else
            {
                EvaluateAwareBehaviour();
            }
        }

        public void OnDamageReceivedFinished(bool wasStun = false)
        {
            // Being hit makes the drone aware even without line of sight.
            isAware = true;
            EvaluateAwareBehaviour();
        }

        public void OnCooldownFinished()
        {
            if (isAware)
                EvaluateAwareBehaviour();
            else
                EvaluateUnawareBehaviour();
        }

        public void EvaluateAwareBehaviour()
        {
            if (!isAware)
            {
                EvaluateUnawareBehaviour();
                return;
            }

            State newState;

            // All three chase behaviours enter the chase state with this brain's attack distances
            // copied onto it; any other value idles.
            switch (awareBehaviour)
            {
                case AwareBehaviour.ApproachAndAttack:
                case AwareBehaviour.Flank:
                case AwareBehaviour.DirectApproach:
                    controller.ChaseState.rangeAttackDistance = rangeAttackDistance;
                    controller.ChaseState.meleeAttackDistance = meleeAttackDistance;
                    newState = controller.ChaseState;
                    break;
                default:
                    newState = controller.IdleState;
                    break;
            }

            ChangeControllerState(newState);
        }

        public void EvaluateUnawareBehaviour()
        {
            State newState;

            // Every value of unawareBehaviour leads to the idle state.
            switch (unawareBehaviour)
            {

                default:
                    newState = controller.IdleState;
                    break;
            }

            ChangeControllerState(newState);
        }

        protected void ChangeControllerState(State state)
        {
            controller.StateMachine.ChangeState(state);
        }

        public float EvaluateAttackDelay()
        {
            // Float Random.Range can return either bound, so 1 to 3 gives any value from 1 to 3
            // inclusive.
            return Random.Range(minAttackDelay, maxAttackDelay);
        }

        IEnumerator StartEnumerator()
        {
            // Waiting to the end of the first frame gives Update a chance to spot the mecha before
            // an idle state is chosen.
            yield return new WaitForEndOfFrame();
            // A drone that noticed the player in its first frame stays aware.
            if (!isAware)
                EvaluateUnawareBehaviour();
        }
    }
}
