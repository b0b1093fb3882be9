/*
 * Runs a chaser drone's melee dash toward the TargetPosition fixed during anticipation. Start
 * works out the dash length and time, gives the body one impulse at dash speed, turns on the trail
 * and hit box, and turns off the body collider. End undoes those and keeps a quarter of the
 * velocity. Each physics step advances progress and circle-casts ahead for obstacles. Update ends
 * the dash when progress reaches 1 or an obstacle is hit, exploding a kamikaze drone or otherwise
 * telling the brain the attack is over.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class CentryMeleeState : EntityState<CentryController, CentrySettingsScriptableObject, CentryPhysics, CentryStats>, IAttackHandler
    {
        /// <summary>
        /// Only the hit count is read; the buffer caps how many hits one cast records.
        /// </summary>
        RaycastHit2D[] obstacleResults = new RaycastHit2D[12];
        float lerpTime;
        float duration;
        Vector2 startPosition;
        Vector2 endPosition;
        Vector2 direction;
        Vector2 force;
        bool hitObstacle;
        bool hitTarget;

        AttackInfo attackInfo;

        public CentryMeleeState(StateMachine stateMachine, CentryController controller, CentrySettingsScriptableObject settings, CentryPhysics physics, CentryStats stats) : base(stateMachine, controller, settings, physics, stats)
        {
            attackInfo = new AttackInfo
            {
                Attacker = controller.transform,
                DamageType = DamageType.Melee,
                DamageAmount = controller.NewSettings.MeleeDamage
            };
        }

        public override void Start()
        {
            hitTarget = hitObstacle = false;
            lerpTime = 0f;
            controller.NewVisual.CrossFade(controller.NewVisual.Clips.MeleeHash, 0);
            startPosition = physics.Position;
            direction = (controller.TargetPosition - startPosition).normalized;

            var targetDisplacement = Vector2.Distance(startPosition, controller.TargetPosition);

            // A near target still gets a full-length dash past it. A far one stretches the time at
            // the same speed: with MeleeDisplacement 3, MeleeDuration 0.5 and the target 6 away,
            // duration becomes 6·0.5/3 = 1 s.
            if (targetDisplacement < controller.NewSettings.MeleeDisplacement)
            {
                duration = controller.NewSettings.MeleeDuration;
                endPosition = startPosition + (direction * controller.NewSettings.MeleeDisplacement);
            }
            else
            {
                duration = targetDisplacement * controller.NewSettings.MeleeDuration / controller.NewSettings.MeleeDisplacement;
                endPosition = controller.TargetPosition;
            }

            // Speed is MeleeDisplacement / MeleeDuration in either case, 6 units per second in the
            // example above.
            force = direction * (controller.NewSettings.MeleeDisplacement / controller.NewSettings.MeleeDuration);
            physics.AddForce(force, ForceMode2D.Impulse);
            controller.NewVisual.SpritesTrail.Play();
            hitBox?.SetHandlerAndActivate(this);
            // End turns the body collider back on, so every exit from this state restores it.
            controller.BodyCollider.gameObject.SetActive(false);
            base.Start();
        }

        public override void End()
        {
            hitBox?.Deactivate();
            controller.NewVisual.SpritesTrail.Stop();
            controller.BodyCollider.gameObject.SetActive(true);
            physics.CurrentVelocity *= 0.25f;
            base.End();
        }

        public override void Update()
        {
            if (lerpTime >= 1f || hitObstacle)
            { 
                if(controller.Brain.IsKamikaze)
                {
                    var eulerAngles = controller.transform.rotation.eulerAngles;
                    controller.NewVisual.PlayExplosionVFX(controller.Center, Quaternion.Euler(0,0,eulerAngles.z + 90));
                    controller.DieState.SetDamageType(DamageType.InstantDeath);
                    controller.StateMachine.ChangeState(controller.DieState);
                }
                else
                    controller.Brain.OnMeleeAttackFinished();
            }
        }

        public override void FixedUpdate()
        {
            lerpTime += Time.deltaTime / duration;
            lerpTime = Mathf.Clamp01(lerpTime);
            Debug.DrawLine(controller.Center, controller.Center + (direction * force.magnitude * Time.deltaTime));

            // The cast uses the hit box's radius and follows the current velocity. It looks one
            // step ahead at dash speed, e.g. 6 · 0.02 = 0.12 units.
            int obstacleCount = Physics2D.CircleCastNonAlloc(controller.Center, controller.HitBox.Radius, physics.CurrentVelocity.normalized, obstacleResults, force.magnitude * Time.deltaTime, controller.NewSettings.ObstacleLayer);

            if (obstacleCount > 0)
            {
                physics.ResetVelocity();
                hitObstacle = true;
            }
        }

        public void HandleAttack(IDamageTaker damageTaker)
        {
            hitTarget = true;
            attackInfo.HitDirection = direction;
            damageTaker.TakeDamage(attackInfo);
        }

        public override string ToString()
        {
            return "CentryMeleeState";
        }
    }
}
