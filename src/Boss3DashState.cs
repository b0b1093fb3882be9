/*
 * Runs the boss's dash attack as three timed inner phases advanced from FixedUpdate. Anticipation
 * eases the boss to a point two units beyond one viewport boundary at the player's clamped height.
 * Execution sweeps it across to the matching point beyond the opposite boundary with the dash hit
 * box active. Landing holds it there and then picks the next state. LateUpdate runs alongside,
 * keeping the anticipation shine on its anchor and tinting the sprite during the sweep. The count
 * field survives between Start calls on one instance, which lets later phases chain several
 * dashes.
 */
using FMODUnity;
using UnityEngine;

namespace Melretec.EKP
{
    public class Boss3DashState : Boss3State, IAttackHandler
    {
        private float anticipationDuration = 1f;
        private float executionDuration = 0.25f;
        private float landingDuration = 0.25f;

        private InnerState innerState;
        private Vector2 startPosition = Vector2.zero;
        private Vector2 endPosition = Vector2.zero;
        private float lerp;

        private Vector3 anticipationVFXPosition;
        private bool anticipationVFXShowed;
        private GameObject vfxGameObject;

        // Repeat n times
        private int count = 0;
        private bool launchAgain = false;
        private bool left = false;
        /// <summary>
        /// Limits the dash to damaging once per run. Start clears it and HandleAttack sets it.
        /// </summary>
        private bool hit;
        
        private AttackInfo attackInfo;
    
        public Boss3DashState(Boss3Controller controller) : base(controller)
        {
            attackInfo = new AttackInfo()
            {
                Attacker = controller.transform,
                DamageType = DamageType.Melee,
                DamageAmount = 2
            };
        }

        public override void Start()
        {
            base.Start();

            // All per-run flags are reset here because the same object is started again for
            // chained dashes.
            hit = false;
            anticipationVFXShowed = false;
            controller.CalculateBoundaries();

            innerState = InnerState.Anticipation;

            launchAgain = false;
        
            // Phase 2 alternates count 0→1 (launch again) and 1→0 (stop), giving two dashes in a
            // row. Any other phase steps 0→1→2 with launchAgain set, then 2→0 without it, giving
            // three. Phase 1 always gives one.
            if (controller.Phase == 1)
            {
                count = 0;
            }
            else if (controller.Phase == 2)
            {
                if (count == 0)
                {
                    launchAgain = true;
                    count++;
                }
                else
                {
                    count = 0;
                }
            }
            else
            {
                if (count < 2)
                {
                    launchAgain = true;
                    count++;
                }
                else
                {
                    count = 0;
                }
            }
        



            Vector2 position = controller.transform.position;

            // With the player on the lower-x side, the dash starts beyond point A and ends beyond
            // point B, and the boss faces -1. Otherwise it runs the other way. The 2-unit margin
            // puts both ends outside the computed boundaries.
            if (MechaController.Instance.transform.position.x < position.x)
            {
                left = false;
                startPosition.x = controller.ViewportWorldBoundariePointA.x - 2f;
                endPosition.x = controller.ViewportWorldBoundariePointB.x + 2f;

                controller.SetHorizontalDirection(-1);
            }
            else
            {
                left = true;
                startPosition.x = controller.ViewportWorldBoundariePointB.x + 2f;
                endPosition.x = controller.ViewportWorldBoundariePointA.x - 2f;

                controller.SetHorizontalDirection(1);
            }

            // The dash height follows the player, kept between 1 above point B's y and 5 below
            // point A's y. Both ends share it, so the sweep is level.
            startPosition.y = Mathf.Clamp(MechaController.Instance.transform.position.y, controller.ViewportWorldBoundariePointB.y + 1f, controller.ViewportWorldBoundariePointA.y - 5f);
            endPosition.y = startPosition.y;
            lerp = 0f;

            controller.Animator.CrossFade(Animator.StringToHash("Boss3@DashAnticipation"), 0f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            switch (innerState)
            {
                case InnerState.Anticipation:
                    AnticipationUpdate();
                    break;
                case InnerState.Execution:
                    ExecutionUpdate();
                    break;
                case InnerState.Landing:
                    EndingUpdate();
                    break;
            }
        }

        public override void LateUpdate()
        {
            base.LateUpdate();

            Color color = new Color(1f, 0.25f, 0.25f, 0.5f);

            // Refreshed every frame so both this method and AnticipationUpdate place the shine at
            // the controller's current anchor.
            anticipationVFXPosition = controller.AnticpacionVFXPoint.position;

            switch (innerState)
            {
                case InnerState.Anticipation:
                    if (anticipationVFXShowed)
                    {
                        vfxGameObject.transform.position = anticipationVFXPosition;
                    }
                    break;
                case InnerState.Execution:
                    controller.UpdateSpriteDamage(1f, color);
                    break;
                // Covers Landing. Passing 1 - lerp fades the tint out over the landing time.
                default:
                    controller.UpdateSpriteDamage(1f - lerp, color);
                    break;
            }
        }

        private void AnticipationUpdate()
        {
            // The clamp happens here because lerp is increased at the end of the previous call and
            // can overshoot 1.
            lerp = Mathf.Clamp01(lerp);
        
            // Boundaries and end points are recomputed every step, so the target stays beyond the
            // screen edge if the view moves during the wind-up.
            controller.CalculateBoundaries();

            if (!left)
            {
                startPosition.x = controller.ViewportWorldBoundariePointA.x - 2f;
                endPosition.x = controller.ViewportWorldBoundariePointB.x + 2f;
            }
            else
            {
                startPosition.x = controller.ViewportWorldBoundariePointB.x + 2f;
                endPosition.x = controller.ViewportWorldBoundariePointA.x - 2f;
            }

            // Lerping from the current position with a growing factor closes the gap more and more
            // each step. The factor reaches 1 when lerp does, so the boss is exactly at
            // startPosition when execution begins.
            controller.transform.position = Vector2.Lerp(controller.transform.position, startPosition, lerp * lerp);

            // Fires once, after three quarters of the one-second anticipation.
            if (lerp >= 0.75f && !anticipationVFXShowed)
            {
                anticipationVFXShowed = true;
                vfxGameObject = ObjectPoolerManager.Spawn("CommonAnticipationShine", anticipationVFXPosition, Quaternion.identity);
                vfxGameObject.transform.localScale = Vector3.one * 1.5f;
                RuntimeManager.PlayOneShot(controller.shineAnticipationFmodEvent);
            }

            if (anticipationVFXShowed)
            {
                vfxGameObject.transform.position = anticipationVFXPosition;
            }
        
            // Checked before the increment, so the switch happens on the step after lerp reached
            // 1, and the hit box turns on only once the boss sits at the start point.
            if (lerp >= 1f)
            {
                innerState = InnerState.Execution;
                controller.SpritesTrail.Play();
                controller.DashHitBox.SetHandlerAndActivate(this);
                controller.Animator.CrossFade(Animator.StringToHash("Boss3@DashExecution"), 0f);
                lerp = 0f;
            
                RuntimeManager.PlayOneShot(controller.dashFmodEvent);
            }

            lerp += Time.deltaTime / anticipationDuration;
        }
        
        private void ExecutionUpdate()
        {
            lerp = Mathf.Clamp01(lerp);
            
            if (!left)
            {
                startPosition.x = controller.ViewportWorldBoundariePointA.x - 2f;
                endPosition.x = controller.ViewportWorldBoundariePointB.x + 2f;
            }
            else
            {
                startPosition.x = controller.ViewportWorldBoundariePointB.x + 2f;
                endPosition.x = controller.ViewportWorldBoundariePointA.x - 2f;
            }

            // Squaring lerp makes the sweep speed up. At lerp 0.5 the boss has covered only 25% of
            // the distance, and it reaches endPosition at lerp 1, after 0.25 seconds.
            controller.transform.position = Vector2.Lerp(startPosition, endPosition, lerp * lerp);

            if (lerp >= 1f)
            {
                innerState = InnerState.Landing;
                controller.SpritesTrail.Stop();
                controller.Animator.CrossFade(Animator.StringToHash("Boss3@DashEnding"), 0f);
                lerp = 0f;
                
                // The hit box is off before Landing, the one phase where IsVulnerable returns
                // true.
                controller.DashHitBox.Deactivate();
            }

            lerp += Time.deltaTime / executionDuration;
        }

        private void EndingUpdate()
        {
            if (!left)
            {
                startPosition.x = controller.ViewportWorldBoundariePointA.x - 2f;
                endPosition.x = controller.ViewportWorldBoundariePointB.x + 2f;
            }
            else
            {
                startPosition.x = controller.ViewportWorldBoundariePointB.x + 2f;
                endPosition.x = controller.ViewportWorldBoundariePointA.x - 2f;
            }
            
            // The boss is pinned to the recomputed end point for the whole landing.
            controller.transform.position = endPosition;
            lerp = Mathf.Clamp01(lerp);

            if (lerp >= 1f)
            {
                // A pending phase change takes priority over a chained dash. Otherwise
                // launchAgain, set in Start, chooses between dashing again and waiting.
                if (controller.ShouldChangePhase)
                {
                    ChangeState(controller.BattleCryState);
                }
                else
                {
                    if (launchAgain)
                    {
                        controller.StateMachine.ChangeState(controller.DashState);
                    }
                    else
                    {
                        controller.StateMachine.ChangeState(controller.WaitingState);
                    }
                }
            }

            lerp += Time.deltaTime / landingDuration;
        }

        
        public bool IsVulnerable()
        {
            return innerState == InnerState.Landing;
        }

        public void HandleAttack(IDamageTaker damageTaker)
        {
            // After the first successful call, any further overlap during the same dash deals no
            // more damage.
            if(hit) return;
            damageTaker.TakeDamage(attackInfo);
            hit = true;
        }
        
        private enum InnerState
        {
            Anticipation,
            Execution,
            Landing
        }
    }
}
