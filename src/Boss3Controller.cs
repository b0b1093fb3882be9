/*
 * Runs the third boss fight. Awake creates a state machine and ten states that share this
 * component, and the Unity update calls are forwarded to whichever state is current. Health is cut
 * into six equal intervals, and each of the three phases covers two of them. HandleDamage ignores
 * hits while the battle-cry or dash state is invulnerable, subtracts damage, and then moves to
 * dying, to the next phase, or to a mid-phase interruption. The saws and drills get a
 * back-reference in Start, and StartBattle moves the boss from phase 0 to phase 1.
 */
using Cinemachine;
using System.Collections.Generic;
using FMODUnity;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Melretec.EKP
{
    public class Boss3Controller : MonoBehaviour, IDamageHandler
    {
        [SerializeField] private BossLevelAudioHandler levelAudioHandler;

        [Header("Dash")]
        [SerializeField] private HitBox dashHitBox;
        [SerializeField] private SpritesTrail spritesTrail;

        [SerializeField] private string enemyHitPoolTag;

        [field: SerializeField] public EventReference invulnerabilityHitFmodEvent { get; private set; }
        [field: SerializeField] public EventReference damageFmodEvent { get; private set; }
        [field: SerializeField] public EventReference shineAnticipationFmodEvent { get; private set; }
        [field: SerializeField] public EventReference battleCryFmodEvent { get; private set; }
        [field: SerializeField] public EventReference forceShieldFmodEvent { get; private set; }
        [field: SerializeField] public EventReference dashFmodEvent { get; private set; }

        public BossLevelAudioHandler LevelAudioHandler => levelAudioHandler;
        public HitBox DashHitBox => dashHitBox;
        public SpritesTrail SpritesTrail => spritesTrail;

        /// <summary>
        /// Serves as both the starting value and the live health, and HandleDamage decrements it
        /// directly. Awake reads it once to size the phase intervals.
        /// </summary>
        [SerializeField] private int health = 50;
        /// <summary>
        /// One sixth of the starting health, using integer division. For 50 health this is 8, so
        /// the phase bands top out at 48 and the remainder of 2 sits above phase 1's max.
        /// </summary>
        private int healthInterval;
        
        [Header("After death")]
        [SerializeField] private DialogueNpc startDialogueNpc;
        [SerializeField] private DialogueNpc endDialogueNpc;
        [SerializeField] private GameStateSetter gameStateSetter;
        [SerializeField] private ParticleSystem dyingParticleSystem;

        [Header("Throw (PHASE 3)")]
        [SerializeField] private Transform attractionPoint;
        [SerializeField] private Transform drillPoint1;
        [SerializeField] private Transform drillPoint2;
        [SerializeField] private Transform anticpacionVFXPoint;
        [SerializeField] private float battleCryDuration;
        [SerializeField] private float anticipationDuration;
        [SerializeField] private float throwDuration;

        [SerializeField] private Transform sawRightAnimation;
        [SerializeField] private Transform sawLeftAnimation;
        [Space]
        [SerializeField] private List<Boss3Saw> saws;
        [SerializeField] private List<Boss3Drill> drills;

        [Header("Impulse")]
        [SerializeField] private CinemachineImpulseSource impulseSource;

        [Header("References")]
        [SerializeField] private SpriteRenderer spriteDamage;
        [SerializeField] private SpriteRenderer spriteReference;
        [SerializeField] private Animator animator;
        /// <summary>
        /// Strength of the white hit flash, from 1 right after a hit down to 0. LateUpdate fades it
        /// over a quarter second.
        /// </summary>
        private float damageLerp;
        private float invulnerabilityLerp;

        public DialogueNpc StartDialogueNpc => startDialogueNpc;
        public DialogueNpc EndDialogueNpc => endDialogueNpc;
        public GameStateSetter GameStateSetter => gameStateSetter;
        public ParticleSystem DyingParticleSystem => dyingParticleSystem;
        public Transform AttractionPoint => attractionPoint;
        public Transform DrillPoint1 => drillPoint1;
        public Transform DrillPoint2 => drillPoint2;
        public Transform AnticpacionVFXPoint => anticpacionVFXPoint;
        
        public int Health => health;
        public float BattleCryDuration => battleCryDuration;
        public float AnticipationDuration => anticipationDuration;
        public float ThrowDuration => throwDuration;

        public Transform SawRightAnimation => sawRightAnimation;
        public Transform SawLeftAnimation => sawLeftAnimation;
        public List<Boss3Saw> Saws => saws;
        public List<Boss3Drill> Drills => drills;

        public CinemachineImpulseSource ImpulseSource => impulseSource;
        public Animator Animator => animator;
        /// <summary>
        /// Set by ChangePhase so the states can see that a phase change is pending. This class
        /// never clears it.
        /// </summary>
        public bool ShouldChangePhase { get; set; }

        public StateMachine StateMachine { get; private set; }
        public Boss3IdleState IdleState { get; private set; }
        public Boss3BattleCryState BattleCryState { get; private set; }
        public Boss3MovingState MovingState { get; private set; }
        public Boss3AnticipationState AnticipationState { get; private set; }
        public Boss3ThrowState ThrowState { get; private set; }
        public Boss3DyingState DyingState { get; private set; }
        public Boss3AttractSawsState AttractSawsState { get; private set; }
        public Boss3WaitingState WaitingState { get; private set; }
        public Boss3DashState DashState { get; private set; }
        public Boss3DrillsState DrillsState { get; private set; }

        public int HorizontalDirection { get; set; }
        public int Phase { get; set; }
        /// <summary>
        /// Lower health bound of the current phase. HandleDamage calls ChangePhase when health
        /// drops to or below it.
        /// </summary>
        public int minPhaseHealth { get; set; }
        public int maxPhaseHealth { get; set; }
        /// <summary>
        /// Becomes true once health drops below the first interval of the current phase. It makes
        /// the mid-phase interruption fire once per phase, and ChangePhase resets it.
        /// </summary>
        public bool SecondHalf { get; set; }

        public Vector2 ViewportWorldBoundariePointA { get; set; }
        public Vector2 ViewportWorldBoundariePointB { get; set; }

        #region UNITY_CALLS

        private void Awake()
        {
            // The bands set here match phase 1 in ChangePhase. The Phase of 0 means the battle has
            // not started.
            healthInterval = Health / 6;
            minPhaseHealth = healthInterval * 4;
            maxPhaseHealth = healthInterval * 6;
            Phase = 0;

            StateMachine = new StateMachine();

            IdleState = new Boss3IdleState(this);
            BattleCryState = new Boss3BattleCryState(this);
            MovingState = new Boss3MovingState(this);
            AnticipationState = new Boss3AnticipationState(this);
            ThrowState = new Boss3ThrowState(this);
            DyingState = new Boss3DyingState(this);
            AttractSawsState = new Boss3AttractSawsState(this);
            WaitingState = new Boss3WaitingState(this);
            DashState = new Boss3DashState(this);
            DrillsState = new Boss3DrillsState(this);

        }

        private void Start()
        {
            for (int i = 0; i < Saws.Count; i++)
            {
                Saws[i].BossController = this;
            }

            for (int i = 0; i < Drills.Count; i++)
            {
                Drills[i].BossController = this;
            }

            SetHorizontalDirection(-1);
            // The state machine is initialized here rather than in Awake. Unity calls Start before
            // the first Update, so CurrentState is set before any state callback runs.
            StateMachine.Initialize(IdleState);
            // This subscription is paired with the unsubscribe in OnDestroy.
            GameManager.Instance.OnStateChanged += OnGameStateChanged;
        }

        private void OnDestroy()
        {
            GameManager.Instance.OnStateChanged -= OnGameStateChanged;
        }

        private void Update()
        {
            StateMachine.CurrentState.Update();
        }

        private void FixedUpdate()
        {
            StateMachine.CurrentState.FixedUpdate();
        }

        private void LateUpdate()
        {
            // The current state runs before the flash fade, so any flash a state triggers this
            // frame is drawn at once.
            StateMachine.CurrentState.LateUpdate();

            if (damageLerp > 0)
            {
                // Dividing by 0.25 makes the fade last about a quarter second. At 60 fps each
                // frame removes about 0.067.
                damageLerp -= Time.deltaTime / 0.25f;
                damageLerp = Mathf.Clamp01(damageLerp);

                UpdateSpriteDamage(damageLerp, Color.white);
            }

            if (invulnerabilityLerp > 0)
            {
                invulnerabilityLerp -= Time.deltaTime / 0.25f;
                invulnerabilityLerp = Mathf.Clamp01(invulnerabilityLerp);
            }
        }

         /// <summary>
         /// Copies the sprite currently shown by the animated renderer onto the overlay, so the
         /// flash matches the current frame. It then fades the overlay's color from clear toward
         /// the given color by lerp.
         /// </summary>
         public void UpdateSpriteDamage(float lerp, Color color)
        {
            spriteDamage.sprite = spriteReference.sprite;
            spriteDamage.color = Color.Lerp(Color.clear, color, lerp);
        }

        #endregion

        private void OnGameStateChanged(GameState state)
        {
            // Hides the boss when play leaves the Gameplay state while the mecha is dead.
            if (state != GameState.Gameplay && MechaController.Instance.IsDead())
                gameObject.SetActive(false);
        }

        public void StartBattle()
        {
            levelAudioHandler.PlayMusic();

            // Advances Phase from 0 to 1 and sets ShouldChangePhase before the battle-cry state is
            // entered.
            ChangePhase();
            StateMachine.ChangeState(BattleCryState);
        }

        /// <summary>
        /// Moves the boss gradually toward a point inside the camera view and a fixed arena box. It
        /// needs to be called every frame to keep converging.
        /// </summary>
        public void KeepInScreen(float damp = 0.15f)
        {
            CalculateBoundaries();

            Vector3 currentPosition = transform.position;
            Vector3 newPosition = currentPosition;
            // Horizontal margins are 4 units on each side. Vertical margins are 2 above the bottom
            // edge and 8 below the top edge.
            newPosition.x = Mathf.Clamp(currentPosition.x, ViewportWorldBoundariePointB.x + 4,
                ViewportWorldBoundariePointA.x - 4);
            newPosition.y = Mathf.Clamp(currentPosition.y, ViewportWorldBoundariePointB.y + 2,
                ViewportWorldBoundariePointA.y - 8);

            // These world limits apply after the viewport clamp and override it. X stays within
            // 8..42 and y stays at or below 5 whatever the camera shows.
            if (newPosition.x < 8)
                newPosition.x = 8;
            else if (newPosition.x > 42)
                newPosition.x = 42;
            if (newPosition.y > 5)
                newPosition.y = 5;

            // Moves a quarter of a second's share of the remaining distance each frame. At 60 fps
            // that is about 6.7% of the gap, so the boss eases in rather than snapping.
            transform.position = Vector2.Lerp(transform.position, newPosition, Time.deltaTime / 0.25f);
        }

        public void SetHorizontalDirection(int value)
        {
            HorizontalDirection = value;

            // Sets the x scale to the value, which flips the whole animated hierarchy. The value
            // is expected to be 1 or -1.
            Animator.transform.localScale = new Vector3(value, 1, 1);

            // In phase 0 the saw animations are left alone. In phases 1 and 2 only the saw on the
            // facing side is shown, and in phase 3 both are hidden.
            if (Phase > 0)
            {
                if (Phase == 3)
                {
                    SawRightAnimation.gameObject.SetActive(false);
                    SawLeftAnimation.gameObject.SetActive(false);

                    return;
                }

                if (value > 0)
                {
                    SawRightAnimation.gameObject.SetActive(true);
                    SawLeftAnimation.gameObject.SetActive(false);
                }
                else
                {
                    SawRightAnimation.gameObject.SetActive(false);
                    SawLeftAnimation.gameObject.SetActive(true);
                }
            }
        }

        public void CalculateBoundaries()
        {
            // Point A is the top-right corner of the main camera's view in world space, and point
            // B is the bottom-left corner.
            ViewportWorldBoundariePointA = Camera.main.ViewportToWorldPoint(new Vector2(1, 1));
            ViewportWorldBoundariePointB = Camera.main.ViewportToWorldPoint(Vector2.zero);
        }

        public bool IsVisible()
        {
            return spriteReference.isVisible;
        }

        public void OnSawDestroyed()
        {
            // Expects at least two saws and only checks the first two. Once neither is moving, the
            // boss switches to waiting.
            if (!Saws[0].IsMoving() && !Saws[1].IsMoving()) StateMachine.ChangeState(WaitingState);
        }

        /// <summary>
        /// Each call advances Phase by one and sets the health band from it. For 8-health intervals
        /// the bands are 32..48, then 16..32, then 0..16. A Phase above 3 keeps the last band.
        /// </summary>
        public void ChangePhase()
        {
            Phase++;

            switch (Phase)
            {
                case 1:
                    minPhaseHealth = healthInterval * 4;
                    maxPhaseHealth = healthInterval * 6;
                    break;
                case 2:
                    minPhaseHealth = healthInterval * 2;
                    maxPhaseHealth = healthInterval * 4;
                    break;
                case 3:
                    minPhaseHealth = 0;
                    maxPhaseHealth = healthInterval * 2;
                    break;
            }

            SecondHalf = false;
            ShouldChangePhase = true;
        }

        public HitInfo HandleDamage(AttackInfo info)
        {
            // A boss that is already dead ignores further hits, so DyingState is entered only
            // once. Every path in this method returns a default HitInfo.
            if (health <= 0)
                return default;

            // In these two invulnerable windows no damage is applied. The boss only plays the
            // invulnerability sound and restarts its fade.
            if (StateMachine.CurrentState == BattleCryState && !BattleCryState.IsVulnerable())
            {
                RuntimeManager.PlayOneShot(invulnerabilityHitFmodEvent);
                invulnerabilityLerp = 1;

                return default;
            }

            if (StateMachine.CurrentState == DashState && !DashState.IsVulnerable())
            {
                RuntimeManager.PlayOneShot(invulnerabilityHitFmodEvent);
                invulnerabilityLerp = 1;

                return default;
            }

            health -= info.DamageAmount;
            // Lethal damage stops the music and goes straight to dying, skipping the phase checks,
            // the flash and the hit effect.
            if (health <= 0)
            {
                levelAudioHandler.StopMusic();

                StateMachine.ChangeState(DyingState);
                return default;
            }
            else
                RuntimeManager.PlayOneShot(damageFmodEvent);

            // Worked example with 50 health in phase 1, where the bound is 32. A hit leaving 39 is
            // below 32 + 8 = 40, so SecondHalf is set and the state changes. A later hit leaving
            // 32 or less advances to phase 2, whose bound is 16.
            if (health <= minPhaseHealth)
                ChangePhase();
            else if (health < minPhaseHealth + healthInterval && !SecondHalf)
            {
                SecondHalf = true;

                // A boss hit while moving goes to attract the saws, and from any other state it
                // waits.
                if (StateMachine.CurrentState == MovingState)
                    StateMachine.ChangeState(AttractSawsState);
                else
                    StateMachine.ChangeState(WaitingState);
            }

            damageLerp = 1;

            // Spawns the pooled hit effect 3.4 units above the boss's pivot.
            ObjectPoolerManager.Spawn(enemyHitPoolTag, transform.position + Vector3.up * 3.4f, Quaternion.identity);
            
            return default;
        }
    }
}
