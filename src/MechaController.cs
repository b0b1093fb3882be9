/*
 * Runs the player mecha as a state machine and routes melee charging and incoming damage into its
 * states. Awake creates one state object per behavior, each sharing StateMachine and this
 * controller, and Start enters IdleState. Each Update reads MechaInput's melee hold to charge a
 * strong melee. Past half a second the charge is ready and blinks cyan, and releasing it switches
 * to StrongMeleeState. HandleDamage decides whether a hit is ignored, absorbed by the guard
 * shield, or taken as health loss with a short hit pause. The shield then regenerates through a
 * coroutine. A static Instance lets other components, such as the damage overlay, reach the
 * controller.
 */
using System;
using Cinemachine;
using UnityEngine;

namespace Melretec.EKP
{
    [RequireComponent(typeof(MechaPhysics))]
    public sealed class MechaController : BaseEntityController, IDoorInteractor
    {
        public event Action OnShieldParry;

        /// <summary>
        /// Assigned in Awake through Singleton.Make. Components that read Instance in their own
        /// Start, like MechaDamageCanvasController, rely on this Awake having run first.
        /// </summary>
        private static MechaController _instance;

        [SerializeField] private MechaInput input;
        [SerializeField] private CinemachineImpulseSource impulseSource;
        [SerializeField] private FieldOfView dashFieldOfView;

        [SerializeField] private MechaSettings newSettings;
        [SerializeField] private MechaVisual newVisual;
        [SerializeField] private Collider2D bodyCollider;
        [SerializeField] private Collider2D bodyDodgeCollider;

        [SerializeField] private MechaShooter shooter;
        [SerializeField] private MechaMissilesLauncher missilesLauncher;

        public static MechaController Instance => _instance;
        public CinemachineImpulseSource ImpulseSource => impulseSource;
        public MechaSettings NewSettings => newSettings;
        public MechaVisual NewVisual => newVisual;
        public Collider2D BodyCollider => bodyCollider;
        public Collider2D BodyDodgeCollider => bodyDodgeCollider;
        public MechaShooter Shooter => shooter;
        public MechaMissilesLauncher MissilesLauncher => missilesLauncher;
        /// <summary>
        /// These hide the base members and downcast the base fields with as, so each returns null
        /// when the base field holds a different type.
        /// </summary>
        public new MechaSettingsScriptableObject Settings => settings as MechaSettingsScriptableObject;
        public new MechaPhysics Physics => physics as MechaPhysics;
        public new MechaStats Stats => stats as MechaStats;
        public new MechaAudioHandler AudioHandler => audioHandler as MechaAudioHandler;
        public MechaInput Input => input;
        public FieldOfView DashFieldOfView => dashFieldOfView;
        /// <summary>
        /// Seconds melee has been held without a break. It is reset on release, every frame
        /// StrongMeleeState is current, on death and when a hit lands.
        /// </summary>
        public float HoldingMeleeTimer { get; private set; }

        public MechaBrakeState BrakeState { get; private set; }
        public MechaDashBounceState DashBounceState { get; private set; }
        public MechaDashState DashState { get; private set; }
        public MechaDieState DieState { get; private set; }
        public MechaDodgeState DodgeState { get; private set; }
        public MechaFallState FallState { get; private set; }
        public MechaGuardState GuardState { get; private set; }
        public MechaIdleState IdleState { get; private set; }
        public MechaJumpState JumpState { get; private set; }
        public MechaLandState LandState { get; private set; }
        public MechaMeleeState MeleeState { get; private set; }
        public MechaStrongMeleeState StrongMeleeState { get; private set; }
        public MechaParryState ParryState { get; private set; }
        public MechaTakeDamageState TakeDamageState { get; private set; }
        public MechaTurnAroundState TurnAroundState { get; private set; }
        public MechaUltimateAnticipationState UltimateAnticipationState { get; private set; }
        public MechaUltimateState UltimateState { get; private set; }
        public MechaWalkState WalkState { get; private set; }
        public MechaWallClimbState WallClimbState { get; private set; }
        public MechaWallJumpState WallJumpState { get; private set; }
        public MechaWallSlideState WallSlideState { get; private set; }
        public MechaShootMissilesState ShootMissilesState { get; private set; }
        public MechaWaitingState WaitingState { get; private set; }

        [Header("Pool")] 
        [SerializeField] private string playerHitPoolKey;

        /// <summary>
        /// wasHoldingMelee marks that a charge has begun, so the particles start once per hold.
        /// strongMeleeReady marks that the hold passed the threshold and a release should fire
        /// StrongMeleeState.
        /// </summary>
        private bool wasHoldingMelee = false;
        private bool strongMeleeReady = false;

        private enum IgnoreDamageMode
        {
            DoNotIgnore = 0,
            IgnoreCompletely = 1,
            PlayState = 2
        }

        /// <summary>
        /// States are built here rather than in Start so they exist before Start hands IdleState to
        /// StateMachine.Initialize. Every state receives the shared StateMachine and this
        /// controller.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            Singleton.Make(ref _instance, this);

            BrakeState = new MechaBrakeState(StateMachine, this);
            DashBounceState = new MechaDashBounceState(StateMachine, this);
            DashState = new MechaDashState(StateMachine, this);
            DieState = new MechaDieState(StateMachine, this);
            DodgeState = new MechaDodgeState(StateMachine, this);
            FallState = new MechaFallState(StateMachine, this);
            GuardState = new MechaGuardState(StateMachine, this);
            IdleState = new MechaIdleState(StateMachine, this);
            JumpState = new MechaJumpState(StateMachine, this);
            LandState = new MechaLandState(StateMachine, this);
            MeleeState = new MechaMeleeState(StateMachine, this);
            StrongMeleeState = new MechaStrongMeleeState(StateMachine, this);
            ParryState = new MechaParryState(StateMachine, this);
            TakeDamageState = new MechaTakeDamageState(StateMachine, this);
            TurnAroundState = new MechaTurnAroundState(StateMachine, this);
            UltimateAnticipationState = new MechaUltimateAnticipationState(StateMachine, this);
            UltimateState = new MechaUltimateState(StateMachine, this);
            WalkState = new MechaWalkState(StateMachine, this);
            WallClimbState = new MechaWallClimbState(StateMachine, this);
            WallJumpState = new MechaWallJumpState(StateMachine, this);
            WallSlideState = new MechaWallSlideState(StateMachine, this);
            ShootMissilesState = new MechaShootMissilesState(StateMachine, this);
            WaitingState = new MechaWaitingState(StateMachine, this);
        }

        protected override void Start()
        {
            base.Start();
            StateMachine.Initialize(IdleState);
        }


        protected override void Update()
        {
            base.Update();

            // While dead, any charge is wiped and the blink stopped. The return skips the hold
            // logic below, so a held or released melee cannot start a strong melee.
            if (StateMachine.CurrentState == DieState)
            {
                strongMeleeReady = false;
                wasHoldingMelee = false;
                HoldingMeleeTimer = 0f;

                if (newVisual.IsBlinking) newVisual.StopBlink();
                return;
            }

            // The hold counts only outside StrongMeleeState. While that state runs, the else
            // branch resets the charge each frame, so a button kept down through the attack starts
            // a fresh charge from zero afterwards.
            if (input.HoldingMelee && StateMachine.CurrentState != StrongMeleeState)
            {
                // The timer is checked before it is incremented below, so readiness comes the
                // frame after it passes 0.5. With 0.125 s frames it reads exactly 0.5 on the fifth
                // held frame, which is not greater, and is raised to 0.625. The sixth frame then
                // sets strongMeleeReady.
                if (HoldingMeleeTimer > .5f)
                {
                    if (!strongMeleeReady)
                    {
                        // Runs once per charge: it swaps the charging particles for a repeating
                        // cyan blink that shows the strong melee is ready.
                        strongMeleeReady = true;

                        // Visual
                        newVisual.MeleeChargeParticleSystem.Stop();
                        newVisual.BlinkColor = Color.cyan;
                        newVisual.Blink(BlinkType.Fade, .25f, true);
                    }

                    // Restarts the cyan blink whenever it is no longer running while the charge
                    // stays ready.
                    if (!newVisual.IsBlinking)
                    {
                        newVisual.BlinkColor = Color.cyan;
                        newVisual.Blink(BlinkType.Fade, .25f, true);
                    }
                }
                else
                {
                    // The first frame of a hold starts the charge particles. strongMeleeReady
                    // stays false while under the threshold.
                    if (!wasHoldingMelee)
                    {
                        newVisual.MeleeChargeParticleSystem.Play();
                    }

                    strongMeleeReady = false;
                    wasHoldingMelee = true;
                }

                HoldingMeleeTimer += Time.deltaTime / 1f;
            }
            else
            {
                // Release path, also taken every frame while StrongMeleeState is current. A ready
                // charge fires the strong melee, an unfinished one just stops its particles, and
                // all three charge values are reset.
                if (strongMeleeReady)
                {
                    newVisual.StopBlink();
                    StateMachine.ChangeState(StrongMeleeState);
                }
                else if (wasHoldingMelee)
                {
                    newVisual.MeleeChargeParticleSystem.Stop();
                }

                strongMeleeReady = false;
                wasHoldingMelee = false;
                HoldingMeleeTimer = 0f;
            }
            
        }

        protected override void OnValidate()
        {
            base.OnValidate();

            // Fills missing references in the editor through GetComponentInChildren, falling back
            // to GetComponent.
            if (!input) input = GetComponentInChildren<MechaInput>() ?? GetComponent<MechaInput>();
            if (!dashFieldOfView)
                dashFieldOfView = GetComponentInChildren<FieldOfView>() ?? GetComponent<FieldOfView>();

            if (!shooter) shooter = GetComponentInChildren<MechaShooter>() ?? GetComponent<MechaShooter>();
        }

        /// <summary>
        /// Forces ShootMissilesState, with no check on the current state here.
        /// </summary>
        public void ShootMissiles()
        {
            StateMachine.ChangeState(ShootMissilesState);
        }

        /// <summary>
        /// Parks the mecha in WaitingState.
        /// </summary>
        public void OnBossDie()
        {
            StateMachine.ChangeState(WaitingState);
        }
        #region Shield Recovery
        
        public event Action OnShieldHit;
        public event Action OnShieldRecovery;
        /// <summary>
        /// Handle of the running regeneration, so a new shield hit can stop it before restarting.
        /// It is null after the shield breaks.
        /// </summary>
        private Coroutine ShieldRecoveryCoroutine;
        /// <summary>
        /// Ramps Stats.ShieldRecoveryLerp from the shield's current fraction to 1 over a 5 s full
        /// scale, in 0.05 s steps, and only then refills CurrentShield. Example: 40 of 100 shield
        /// gives lerp 0.4 and a start time of 2 s. After 60 steps (3 s) the lerp reaches 1,
        /// OnShieldRecovery fires, the shield is set to max and a single cyan blink plays.
        /// </summary>
        private System.Collections.IEnumerator ShieldRecoveryEnumerator()
        {
            // The cast makes this a float division. Starting time from the fraction means a fuller
            // shield finishes sooner.
            Stats.ShieldRecoveryLerp = (float)Stats.CurrentShield / Stats.MaxShield;
            float duration = 5f;
            float time = Stats.ShieldRecoveryLerp * duration;
            while (Stats.ShieldRecoveryLerp < 1f)
            {
                yield return new WaitForSeconds(0.05f);
                time += .05f;
                // The else clamps the final step to exactly 1, which is what ends the loop.
                if (time < duration)
                {
                    Stats.ShieldRecoveryLerp = time / duration;
                }
                else
                {
                    Stats.ShieldRecoveryLerp = 1f;
                }
            }
            // Listeners run before CurrentShield is refilled, both here and in PickupShield.
            OnShieldRecovery?.Invoke();
            Stats.CurrentShield = Stats.MaxShield;
            NewVisual.BlinkColor = Color.cyan;
            NewVisual.Blink(BlinkType.FadeOneShot, 0.5f, false);
        }

        /// <summary>
        /// Instant full refill from a pickup: sets the recovery progress to 1 and the shield to max
        /// without waiting for the coroutine.
        /// </summary>
        public void PickupShield()
        {
            AudioHandler.PlayLoadWeapon();
            NewVisual.BlinkColor = Color.cyan;
            NewVisual.Blink(BlinkType.FadeOneShot, 0.5f, false);
            Stats.ShieldRecoveryLerp = 1f;
            OnShieldRecovery?.Invoke();
            Stats.CurrentShield = Stats.MaxShield;
        }
        #endregion
        /// <summary>
        /// InstantDeath skips the dodge, guard and vulnerability checks and reaches the health path
        /// below. Ignored or shield-absorbed hits return default, and landed hits return new
        /// HitInfo(true, false).
        /// </summary>
        public override HitInfo HandleDamage(AttackInfo info)
        {
            if (info.DamageType != DamageType.InstantDeath)
            {
                // A non-lethal hit during DodgeState is dropped with no effect.
                if (StateMachine.CurrentState == DodgeState)
                {
                    return default;
                }

                // Guarding with shield available absorbs the hit into the shield and leaves health
                // untouched. Example: a 100 shield hit for 30 leaves 70, and regeneration restarts
                // from lerp 0.7, finishing 1.5 s later.
                if (StateMachine.CurrentState == GuardState && Stats.ShieldAvailable)
                {
                    Stats.CurrentShield -= info.DamageAmount;
                    // Any running regeneration is stopped so the restarted one reads the reduced
                    // shield instead of continuing from the old progress.
                    if (ShieldRecoveryCoroutine != null)
                    {
                        StopCoroutine(ShieldRecoveryCoroutine);
                    }
                    // Breaking sets recovery progress to 0 and starts no regeneration. It also
                    // turns off the shield visual and has GuardState release the shield.
                    if (Stats.CurrentShield <= 0)
                    {
                        AudioHandler.PlayBreakShield();
                        Stats.ShieldRecoveryLerp = 0f;
                        ShieldRecoveryCoroutine = null;  
                        NewVisual.EnableShield(false);
                        GuardState.ReleaseShield();
                        NewVisual.ShieldParticleSystem.Play();
                    }
                    else
                    {
                        AudioHandler.PlayShieldImpact();
                        ShieldRecoveryCoroutine = StartCoroutine(ShieldRecoveryEnumerator());                        
                        NewVisual.ShieldParticleSystem.Play();
                    }
                    // Pushes the mecha away from the attacker: the vector from attacker to Center,
                    // normalized, times GuardKnockBackForce. Unity's normalized gives zero for a
                    // near-zero vector, so an attacker at Center gives no push.
                    GuardState.AddKnockBack((Center - (Vector2)info.Attacker.position).normalized * NewSettings.GuardKnockBackForce);
                    OnShieldHit?.Invoke();
                    return default;
                }

                // Non-lethal hits while DamageHandler reports not vulnerable are dropped before
                // any health change.
                if (!DamageHandler.IsVulnerable)
                {
                    return default;
                }
            }

            // A landed hit cancels any melee charge and its particles.
            HoldingMeleeTimer = 0f;
            strongMeleeReady = false;

            if (wasHoldingMelee)
            {
                newVisual.MeleeChargeParticleSystem.Stop();
            }

            wasHoldingMelee = false;

            // Starts a brief hit pause; the rest of this method still runs in the same frame.
            StartCoroutine(FreezeDamageEnumerator());

            ObjectPoolerManager.Spawn(playerHitPoolKey, Center, Quaternion.identity);

            var hitInfo = new HitInfo(true, false);

            // InstantDeath subtracts the configured newSettings.Health instead of the attack
            // amount.
            Stats.CurrentHealth -= info.DamageType == DamageType.InstantDeath
                ? newSettings.Health
                : info.DamageAmount;
            // Death needs CurrentHealth to read exactly 0 after the subtraction. That path
            // disables the hurt box and returns before the damage sound, invulnerability and
            // TakeDamageState.
            if (Stats.CurrentHealth == 0)
            {
                StateMachine.ChangeState(DieState);
                HurtBox.Disable();
                onHealthDepleted?.Invoke();
                return hitInfo;
            }
            AudioHandler.PlayDamage();
            // A surviving hit starts invulnerability for newSettings.InvulnerabilityDuration, then
            // switches to TakeDamageState and raises onHit.
            DamageHandler.StartInvulnerability(newSettings.InvulnerabilityDuration);
            StateMachine.ChangeState(TakeDamageState);
            onHit?.Invoke();
            return hitInfo;
        }

        /// <summary>
        /// Freezes the time scale for 0.1 s. WaitForSecondsRealtime is needed because a scaled wait
        /// would never finish while the scale is 0.
        /// </summary>
        public System.Collections.IEnumerator FreezeDamageEnumerator()
        {
            TimeManager.Instance.SetScale(0f);
            yield return new WaitForSecondsRealtime(.1f);
            TimeManager.Instance.SetScale(1f);
        }

        /// <summary>
        /// Teleports to the given position and starts JumpState.
        /// </summary>
        public void ExitDoor(Vector3 position)
        {
            transform.position = position;
            StateMachine.ChangeState(JumpState);
        }

        public bool IsDead()
        {
            return StateMachine.CurrentState == DieState;
        }
    }
}
