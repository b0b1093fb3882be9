using UnityEngine;
namespace Melretec.EKP
{
    /// <summary>
    /// The class that controlls all the states of the player
    /// </summary>
    public sealed class IanController : BaseEntityController, ITriggerInteractor, IDoorInteractor
    {
        /// <summary>
        /// The project's physics layer of the player.
        /// </summary>
        public enum LayersDirectory
        {
            Player = 7
        }

		/// <summary>
		/// An instance of itself
		/// </summary>
        private static IanController _instance;
        /// <summary>
        /// Set through Singleton.Make in Awake, so it is not available before then.
        /// </summary>
        public static IanController Instance => _instance;
        /// <summary>
        /// All the settings of the player
        /// </summary>
        public IanSettings Settings => settings as IanSettings;
        /// <summary>
        /// All the physics of the player
        /// </summary>
        public IanPhysics Physics => physics as IanPhysics;
        /// <summary>
        /// All the stats of the player
        /// </summary>
        public IanStats Stats => stats as IanStats;
        /// <summary>
        /// All the visuals of the player
        /// </summary>
        public IanVisual Visual => visual as IanVisual;
        /// <summary>
        /// All the audios of the player
        /// </summary>
        public IanAudioHandler AudioHandler => audioHandler as IanAudioHandler;
        [SerializeField] private IanInput input;
        /// <summary>
        /// The player input handler
        /// </summary>
        public IanInput Input => input;
        /// <summary>
        /// The idle state of the player
        /// </summary>
        public IanIdleState IdleState { get; private set; }
        /// <summary>
        /// The walking state of the player
        /// </summary>
        public IanWalkState WalkState { get; private set; }
        /// <summary>
        /// The jumping state of the player
        /// </summary>
        public IanJumpState JumpState { get; private set;}
        /// <summary>
        /// The falling state of the player
        /// </summary>
        public IanFallState FallState { get; private set; }
        /// <summary>
        /// The landing state of the player
        /// </summary>
        public IanLandState LandState { get; private set; }
        /// <summary>
        /// The stairs state of the player
        /// </summary>
        public IanStairsState StairsState { get; private set; }
        /// <summary>
        /// The turning around state of the player
        /// </summary>
        public IanTurnAroundState TurnAroundState { get; private set; }
        /// <summary>
        /// The starting walking state of the player
        /// </summary>
        public IanStartWalkingState StartWalkingState { get; private set; }


        /// <summary>
        /// The states are created after base.Awake and the singleton registration; Start relies on
        /// IdleState already existing.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            Singleton.Make(ref _instance, this);
            IdleState = new IanIdleState(StateMachine, this);
            WalkState = new IanWalkState(StateMachine, this);
            JumpState = new IanJumpState(StateMachine, this);
            FallState = new IanFallState(StateMachine, this);
            LandState = new IanLandState(StateMachine, this);
            StairsState = new IanStairsState(StateMachine, this);
            TurnAroundState = new IanTurnAroundState(StateMachine, this);
            StartWalkingState = new IanStartWalkingState(StateMachine, this);
        }

        protected override void Start()
        {
            base.Start();
            // The player always begins in the idle state.
            StateMachine.Initialize(IdleState);
       }
        void OnGUI(){
        }

        public override HitInfo HandleDamage(AttackInfo info)
        {
            // Damage currently yields an empty result for the player.
            return new HitInfo();
        }

        /// <summary>
        /// Gets the current input direction of the player movement
        /// </summary>
        /// <returns> A vector 2 of the current direction </returns>
        public Vector2 GetDirection() => Input.Direction;

        /// <summary>
        /// Teleports the player's transform directly, without touching the physics state.
        /// </summary>
        public void ExitDoor(Vector3 position)
        {
            transform.position = position;
        }
    }
}
