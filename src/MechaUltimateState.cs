using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// The ultimate strike that follows UltimateAnticipationState: one attack of the ultimate clip
    /// through the hit box, dealing DamageType.Ultimate (which also gets through a Centry's melee).
    /// The mech holds its place, then falls, walks or stands after the clip.
    /// </summary>
    public sealed class MechaUltimateState : MechaState, IAttackHandler
    {
        private float stateTimer;
        private bool hitSomething;
        private readonly AttackInfo attackInfo;

        public MechaUltimateState(StateMachine stateMachine, MechaController controller) : base(stateMachine,
            controller)
        {
            // There is no ultimate damage setting; the strong melee amount stands in for it.
            attackInfo = new AttackInfo
            {
                Attacker = controller.transform,
                DamageType = DamageType.Ultimate,
                DamageAmount = controller.NewSettings.StrongMeleeDamageAmount,
            };
        }

        public override void Start()
        {
            stateTimer = 0f;
            hitSomething = false;
            hitBox?.SetHandlerAndActivate(this);

            physics.Speed = 0f;
            physics.ResetHorizontalVelocity();

            controller.NewVisual.CrossFade(controller.NewVisual.Clips.UltimateHash, 0);
            shooter?.Disable();

            base.Start();
        }

        public override void End()
        {
            hitBox?.Deactivate();
            base.End();
        }

        public override void Update()
        {
            if (stateTimer > controller.NewVisual.Clips.UltimateLength + 0.05f)
            {
                if (!physics.Grounded)
                {
                    ChangeState(controller.FallState);
                }
                else if (input.Direction.x != 0f && !input.HoldingLock &&
                         !physics.IsWalkingTowardsWall(input.Direction.x))
                {
                    ChangeState(controller.WalkState);
                }
                else
                {
                    ChangeState(controller.IdleState);
                }

                return;
            }

            stateTimer += Time.deltaTime;
        }

        public override void FixedUpdate()
        {
            physics.CheckGround();

            Vector2 velocity = physics.CurrentVelocity;
            velocity.y = Mathf.Clamp(velocity.y, controller.NewSettings.MeleeMaxFallSpeed, float.MaxValue);
            physics.UpdateSpeed(velocity, true);
        }

        public void HandleAttack(IDamageTaker damageTaker)
        {
            attackInfo.HitDirection =
                ((Vector2)damageTaker.AttractionTransform.position - controller.Center).normalized;

            // Camera shake and hit-stop once per strike.
            if (!hitSomething)
            {
                controller.ImpulseSource.GenerateImpulse();
                controller.StartCoroutine(controller.FreezeDamageEnumerator());
            }

            hitSomething = true;
            damageTaker.TakeDamage(attackInfo);
            controller.Stats.JumpCount = 0;
        }

        public override string ToString()
        {
            return "MechaUltimateState";
        }
    }
}
