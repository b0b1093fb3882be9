/*
 * Drives the follower through a state machine that Awake builds with idle, stairs and moving
 * states, and forwards Unity's Update, FixedUpdate and LateUpdate to whichever state is current.
 * Start takes IanController's transform as the target, subscribes to state changes and game scene
 * loads, and then enters the idle state; OnDestroy removes both subscriptions. After each game
 * scene load, a saved flag decides whether the follower jumps to the target and resumes following.
 * The current state's name is copied into a serialized string so it shows in the inspector.
 */
using UnityEngine;
using ThirdParties;

namespace Melretec.EKP
{
    /// <summary>
    /// Main Follower Script.
    /// </summary>
    public sealed class FollowerController : MonoBehaviour, ITriggerInteractor
    {
        /// <summary>
        /// The project's physics layers of the follower and of the other entities.
        /// </summary>
        public enum LayersDirectory
        {
            /// <summary>
            /// These values are cast to int and passed to Physics2D as layer indices, so they must
            /// match the layer numbers set in the project.
            /// </summary>
            Follower = 11,
            Entity = 12
        }

        [SerializeField] private string currentState;

        [Tooltip("If false the follower stays idle.")]
        [ToggleButtons("following", "following", true, .5f, null, null, "#18ed38", null, null, null)]
        [SerializeField]
        private bool following = false;
        /// <summary>
        /// Save-flag id checked after each game scene load. When the save data has it, the follower
        /// is placed on the target and set to following.
        /// </summary>
        [SerializeField] private int followingFlag;
        [SerializeField] private FollowerSettings settings;
        [SerializeField] private FollowerPathfinder pathfinder;
        [SerializeField] private FollowerVisuals visuals;
        [SerializeField] private Transform center;
        private Transform target;
        [SerializeField] private Transform dummyTarget;

        public bool Following => following;

        private Flags Asset
        {
            get => Flags.Current;
            set
            {

            }
        }

        public FollowerSettings Settings => settings;
        public FollowerPathfinder PathFinder => pathfinder;
        public FollowerVisuals Visuals => visuals;
        public Transform Center => center;
        public Transform Target => target;
        public Transform DummyTarget => dummyTarget;

        public StateMachine StateMachine;
        public FollowerIdleState IdleState;
        public FollowerStairsState StairsState;
        public FollowerMovingState MovingState;

        private void Awake()
        {
            // IgnoreLayerCollision applies project-wide, so no object on the follower or entity
            // layers collides with the player layer.
            Physics2D.IgnoreLayerCollision((int)FollowerController.LayersDirectory.Follower, (int)IanController.LayersDirectory.Player);
            Physics2D.IgnoreLayerCollision((int)FollowerController.LayersDirectory.Entity, (int)IanController.LayersDirectory.Player);

            StateMachine = new StateMachine();

            IdleState = new FollowerIdleState(StateMachine, this);

            StairsState = new FollowerStairsState(StateMachine, this);

            MovingState = new FollowerMovingState(StateMachine, this);
        }

        private void Update()
        {
            // The null-conditional operators let these forwards do nothing on frames where no
            // state is current.
            StateMachine?.CurrentState?.Update();
        }

        private void FixedUpdate()
        {
            StateMachine?.CurrentState?.FixedUpdate();
        }

        private void LateUpdate()
        {
            StateMachine?.CurrentState?.LateUpdate();
        }

        private void Start()
        {
            target = IanController.Instance.transform;

            StateMachine.OnStateChanged += OnStateChangedEvent;

            SceneManager.OnGameSceneLoaded += OnGameSceneLoadedEvent;

            // Handlers are attached before Initialize, so if Initialize raises OnStateChanged, the
            // idle state is already recorded in currentState.
            StateMachine.Initialize(IdleState);
        }

        private void OnDestroy()
        {
            StateMachine.OnStateChanged -= OnStateChangedEvent;
            
            SceneManager.OnGameSceneLoaded -= OnGameSceneLoadedEvent;
        }

        private void OnGameSceneLoadedEvent()
        {
            if (SaveManager.SaveData.HasFlag(followingFlag))
            {
                // Teleports the follower straight onto the player's position instead of letting it
                // path there.
                transform.position = target.position;
                following = true;
            }
        }

        private void OnStateChangedEvent(State state)
        {
            currentState = state.ToString();
        }

        /// <summary>
        /// Returns the pathfinder's normalized steering direction, which keeps its last value while
        /// no valid path exists.
        /// </summary>
        public Vector2 GetDirection()
        {
            return PathFinder.Direction;
        }

        public void StartFollowing()
        {
            following = true;
        }

        public void StopFollowing()
        {
            following = false;
        }
    }
}
