/*
 * Moves the Centry toward the Mecha with pathfinding and decides when to attack. FixedUpdate works
 * out the facing from actual movement and casts for obstacles between the Centry and the Mecha.
 * Update reads those results, together with the range and melee distances, and asks the brain for
 * an attack once a delay timer runs out. The two distances are settable properties that this class
 * never assigns, so they stay zero until set elsewhere.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class CentryChaseState : EntityState<CentryController, CentrySettingsScriptableObject, CentryPhysics, CentryStats>
    {
        public float rangeAttackDistance { get; set; }
        public float meleeAttackDistance { get; set; }

        private float previousHorizontalDirection;
        private Vector2 previousPosition;
        private Vector2 position;
        private Vector2 targetDirection;
        private float deltaDirectionTimer;
        /// <summary>
        /// Counts down in seconds by Time.deltaTime. At or below zero an attack may be evaluated.
        /// </summary>
        private float attackDelayTimer;
        private bool obstacleFound;
        private bool isReadyForRangeAttack;
        private bool isReadyForMeleeAttack;
        /// <summary>
        /// Reused buffer for the non-allocating circle cast. Hits beyond eight are not recorded.
        /// </summary>
        private RaycastHit2D[] obstacleResults = new RaycastHit2D[8];

        public CentryChaseState(StateMachine stateMachine, CentryController controller, CentrySettingsScriptableObject settings, CentryPhysics physics, CentryStats stats)
            : base(stateMachine, controller, settings, physics, stats)
        {
        }

        public override void Start()
        {
            obstacleFound = false;
            isReadyForRangeAttack = false;
            isReadyForMeleeAttack = false;

            physics.EnablePathfinding(true);
            physics.SetSpeed(controller.NewSettings.ChaseSpeed);
            controller.Visual.CrossFade(controller.NewVisual.Clips.ChaseHash, 0);
            controller.transform.rotation = Quaternion.identity;

            previousHorizontalDirection = physics.HorizontalDirection;
            previousPosition = controller.Physics.Position;
            deltaDirectionTimer = 0f;
            attackDelayTimer = 0f;
            base.Start();
        }

        public override void Update()
        {
            // The readiness flags are rebuilt each frame from the current distance, so leaving an
            // area clears its flag.
            isReadyForRangeAttack = false;
            isReadyForMeleeAttack = false;
            // if mecha is in attack range (AREA A)
            if (controller.DistanceToMecha <= rangeAttackDistance)
            {
                isReadyForRangeAttack = true;
                // A new delay is drawn only when the timer has run out and the Mecha is in the
                // outer half of the area. For example, with range 10 a delay is drawn at distance
                // 7 but not at 4, where the expired timer lets the attack through at once.
                if (attackDelayTimer <= 0f && controller.DistanceToMecha > rangeAttackDistance * 0.5f)
                    attackDelayTimer = controller.Brain.EvaluateAttackDelay();
            }
            // if mecha is in melee distance (AREA B)
            if (controller.DistanceToMecha <= meleeAttackDistance)
            {
                isReadyForMeleeAttack = true;
                if (attackDelayTimer <= 0f && controller.DistanceToMecha > meleeAttackDistance * 0.5f)
                    attackDelayTimer = controller.Brain.EvaluateAttackDelay();
            }
            // The timer keeps falling below zero, so once it expires it stays expired until a new
            // delay is drawn.
            attackDelayTimer -= Time.deltaTime;
            // obstacleFound comes from the last FixedUpdate and holds back attacks while something
            // blocks the line to the Mecha.
            if (attackDelayTimer <= 0f && !obstacleFound)
            {
                controller.Brain.EvaluateAttack(isReadyForRangeAttack, isReadyForMeleeAttack);
            }
        }

        public override void FixedUpdate()
        {
            position = controller.Center;
            var direction = position - previousPosition;
            targetDirection = MechaController.Instance.Center - position;
            var positionDelta = position.x - previousPosition.x;
            float horizontalDirection;
            // no direction change, use last recorded value
            if (Mathf.Abs(positionDelta) <= 0.001f) {
                horizontalDirection = previousHorizontalDirection;
                // ...provided that mecha and entity aren't on the same relative horizontal position
                if (Mathf.Abs(position.x - MechaController.Instance.Center.x) > 0.001f) {
                    // in that case, use the diff between entity pos and mecha pos to override previous
                    direction = MechaController.Instance.Center - position;
                    horizontalDirection = Mathf.Sign(direction.x);
                }
            // update direction in accordance with position change
            } else {
                horizontalDirection = Mathf.Sign(direction.x);
            }
            // A new facing must persist for more than 0.15 seconds of fixed steps before the
            // sprite flips. Any step that agrees with the current facing resets the count.
            if (horizontalDirection != previousHorizontalDirection)
            {
                deltaDirectionTimer += Time.deltaTime;
                if (deltaDirectionTimer > 0.15f)
                {
                    deltaDirectionTimer = 0f;
                    physics.HorizontalDirection = horizontalDirection;
                    controller.Visual.FlipX((int)physics.HorizontalDirection);
                    controller.Visual.CrossFade(controller.NewVisual.Clips.ChaseTurningAroundHash, 0);
                }
            }
            else
            {
                deltaDirectionTimer = 0f;
            }
            // This stores the committed facing, not the candidate, so a pending turn keeps adding
            // time until it is applied.
            previousHorizontalDirection = physics.HorizontalDirection;
            previousPosition = position;

            if (isReadyForMeleeAttack)
            {
                // Casts a circle of three quarters of the hitbox radius from the centre toward the
                // Mecha, out to the Mecha's distance, on the obstacle layer.
                int hitCount = Physics2D.CircleCastNonAlloc(controller.Center, controller.HitBox.Radius * 0.75f, targetDirection, obstacleResults, targetDirection.magnitude, controller.NewSettings.ObstacleLayer);
                if (hitCount > 0)
                {
                    obstacleFound = false;
                    for (int i = 0; i < hitCount; i++)
                    {
                        // A hit counts only if it is closer than the Mecha's distance minus one
                        // hitbox radius. For example, with the Mecha 5 away and radius 1, a hit at
                        // 3.5 counts but one at 4.2 does not.
                        if (obstacleResults[i].distance < targetDirection.magnitude - controller.HitBox.Radius)
                        {
                            // implies that at least one hit is closer than mecha
                            Debug.DrawLine((obstacleResults[i].point - Vector2.right * 1f), (obstacleResults[i].point + Vector2.right * 1f), Color.magenta);
                            Debug.DrawLine((obstacleResults[i].point - Vector2.up * 1f), (obstacleResults[i].point + Vector2.up * 1f), Color.magenta);
                            obstacleFound = true;
                            // Stops at the first blocking hit. The facing and position were
                            // already stored above.
                            return;
                        }
                    }
                }
                else
                {
                    obstacleFound = false;
                }
            }
            else
            {
                obstacleFound = false;
            }
        }

        public override string ToString()
        {
            return "CentryChaseState";
        }
    }
}
