using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Charged melee, entered by the controller when a held melee is released. One swing of the
    /// strong clip dealing StrongMeleeDamageAmount through the hit box; after the clip the mech
    /// falls, lands, walks or stands, as after a melee.
    /// </summary>
    public sealed class MechaStrongMeleeState : MechaState, IAttackHandler
    {
        private float stateTimer;
        private bool shouldLand;
        private bool hitSomething;
        private readonly AttackInfo attackInfo;

        public MechaStrongMeleeState(StateMachine stateMachine, MechaController controller) : base(stateMachine,
            controller)
        {
            attackInfo = new AttackInfo
            {
                Attacker = controller.transform,
                DamageType = DamageType.Melee,
                DamageAmount = controller.NewSettings.StrongMeleeDamageAmount,
            };
        }

        public override void Start()
        {
            stateTimer = 0f;
            hitSomething = false;
            hitBox?.SetHandlerAndActivate(this);

            physics.ResetVerticalVelocity();
            physics.Turbo = false;
            // A swing begun in the air ends in LandState if it comes down before the clip ends.
            shouldLand = !physics.Grounded;

            physics.UpdateHorizontalDirection();
            controller.NewVisual.UpdateHorizontalDirection();
            controller.NewVisual.CrossFade(controller.NewVisual.Clips.StrongMeleeHash, 0);
            // The melee sound's combo parameter at its top value, the heaviest swing.
            controller.AudioHandler?.PlayAttackMelee(controller.NewSettings.MeleeMaxComboCount);

            base.Start();
        }

        public override void End()
        {
            hitBox?.Deactivate();
            controller.NewVisual.UpdateHorizontalDirection();
            base.End();
        }

        public override void Update()
        {
            if (stateTimer < controller.NewSettings.MeleeTimeToCheckDirection)
            {
                physics.UpdateHorizontalDirection();
                controller.NewVisual.UpdateHorizontalDirection();
            }

            // Exit 0.05 s after the clip, as MeleeState does.
            if (stateTimer > controller.NewVisual.Clips.StrongMeleeLength + 0.05f)
            {
                if (!physics.Grounded)
                {
                    ChangeState(controller.FallState);
                }
                else if (shouldLand)
                {
                    ChangeState(controller.LandState);
                }
                else if (input.Direction.x != 0f)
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
            physics.GravityScale = controller.NewSettings.GravityScale;

            Vector2 velocity = physics.CurrentVelocity;
            velocity.y = Mathf.Clamp(velocity.y, controller.NewSettings.MeleeMaxFallSpeed, float.MaxValue);
            physics.UpdateSpeed(velocity, false);
        }

        public void HandleAttack(IDamageTaker damageTaker)
        {
            attackInfo.HitDirection =
                ((Vector2)damageTaker.AttractionTransform.position - controller.Center).normalized;

            // Camera shake and hit-stop once per swing.
            if (!hitSomething)
            {
                controller.ImpulseSource.GenerateImpulse();
                controller.StartCoroutine(controller.FreezeDamageEnumerator());
            }

            hitSomething = true;
            damageTaker.TakeDamage(attackInfo);

            // Any hit restores all jumps.
            controller.Stats.JumpCount = 0;
        }

        public override string ToString()
        {
            return "MechaStrongMeleeState";
        }
    }
}
