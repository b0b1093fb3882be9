/*
 * Holds one follower's tuning as a ScriptableObject asset: speeds and distances, path
 * recalculation thresholds, check box shapes, layer masks and animation clips. The values are
 * serialized for the inspector and exposed only through read-only properties, so code reading the
 * asset cannot change them. The follower states read the speeds and distances, and the pathfinder
 * reads the masks, stair radius and recalculation distance.
 */
using System;
using Melretec.EKP;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Adds a Follower/Settings entry to the asset creation menu.
    /// </summary>
    [CreateAssetMenu(fileName = "FollowerSettings", menuName = "Follower/Settings")]
    public class FollowerSettings : ScriptableObject
    {
        #region Movement

        /// <summary>
        /// The moving state uses this speed while the target is closer than runningDistance.
        /// </summary>
        [Tooltip("The walking speed of the follower")] [SerializeField] private float walkingSpeed = 5f;

        /// <summary>
        /// The moving state uses this speed once the straight-line distance reaches runningDistance
        /// or more.
        /// </summary>
        [Tooltip("The Running speed of the follower")] [SerializeField] private float runningSpeed = 7f;

        [Range(0f, 1f)]
        [Tooltip("The speed multiplier applied to the follower when standing on stairs.")]
        [SerializeField] private float stairsSpeedMultiplier = 0.9f;

        /// <summary>
        /// The idle and moving states compare the remaining path length against this. The old
        /// pathfinder also uses it as the range within which Direction is refreshed.
        /// </summary>
        [Tooltip("The distance to the target transition to an idle animation.")] [SerializeField]
        private float idleDistance = 3f;

        /// <summary>
        /// Compared with straight-line distance, not path length, when choosing walking or running
        /// speed.
        /// </summary>
        [Tooltip("The distance to the target needed to start running.")] [SerializeField]
        private float runningDistance = 20f;

        [Tooltip("The acceleration of the follower.")] [SerializeField]
        private float acceleration = 10f;
        #endregion

        /// <summary>
        /// The old pathfinder requests a new path when the target moves more than this from the
        /// last recorded position.
        /// </summary>
        [Unit(Units.Meter)]
        [Tooltip("The distance needed between the last target position and the new one to recalculate the follower path.")] [SerializeField]
        private float recalculatePathDistance = 0.5f;

        [Unit(Units.Second)]
        [Tooltip("The time in seconds that will pass between every path recalculation.")] 
        [SerializeField]
        private float recalculatePathTime = 0.2f;

        #region Checkers
        [Tooltip("TOOLTIP")] [SerializeField] private FollowerBox groundCheckBox = new FollowerBox((0,0),(0.8f,0.3f));
        [Tooltip("The Box used to check if the player is standing under stairs.")] [SerializeField] private FollowerBox feetCheckBox = new FollowerBox((0,0),(0.23f,0.25f));
        [Tooltip("TOOLTIP")] [SerializeField] private SidesCheck sidesCheckBox = new SidesCheck(new FollowerBox((-0.4f,-0.35f),(0.15f,0.15f)),new FollowerBox((0.4f,-0.35f),(0.15f,0.15f)));
        
        [Tooltip("The vertical offset applied to the area checking if the follower is standing in stairs.")]
        [SerializeField] private float stairsVerticalOffset = 0.55f;
        
        /// <summary>
        /// The old pathfinder uses this as the overlap circle's radius. Plus 0.1, it is also the
        /// upward lift applied when testing a target's point.
        /// </summary>
        [Tooltip("The vertical offset applied to the area checking if the follower is standing in stairs.")]
        [SerializeField] private float stairsCheckRadius = 0.33f;

        #endregion
        #region Masks
        
        [Tooltip("The follower will ignore all collisions with the layers selected here.")]
        [SerializeField] private LayerMask ignoreCollisionLayer;
        /// <summary>
        /// Used by the grounded box, the under-stairs centre box, and copied into the pathfinder's
        /// ground-ray mask by ResetGroundMask.
        /// </summary>
        [Tooltip("The layer the follower can consider ground.")]
        [SerializeField] private LayerMask groundMask;
        /// <summary>
        /// Read by the in-stairs circle and by the side boxes of both stair-edge checks.
        /// </summary>
        [Tooltip("The layer that determines if the follower is on stairs or not.")]
        [SerializeField] private LayerMask stairsMask;
        /// <summary>
        /// Only the downward ray in DisableStairTop reads this mask.
        /// </summary>
        [Tooltip("The layer of the stair tops.")]
        [SerializeField] private LayerMask stairTopMask;
        #endregion
        
        
        /// <summary>
        /// The idle state passes Idle to UpdateIdle, and the moving state plays Running by its name
        /// hash.
        /// </summary>
        [Tooltip("The scriptable object holding all the animations of the follower.")]
        [SerializeField] private FollowerAnimationClips animationClips;
        /// <summary>
        /// Getters only; values change only through the serialized fields, for example in the
        /// inspector.
        /// </summary>
        public float WalkingSpeed { get { return walkingSpeed; } }
        public float RunningSpeed { get { return runningSpeed; } }
        
        public float StairsSpeedMultiplier { get { return stairsSpeedMultiplier; } }
        public float IdleDistance { get { return idleDistance; } }
        public float RunningDistance { get { return runningDistance; } }
        public float Acceleration { get { return acceleration; } }
        public float RecalculatePathDistance { get { return recalculatePathDistance; } }
        public float RecalculatePathTime { get { return recalculatePathTime; } }

        public FollowerBox GroundCheckBox { get { return groundCheckBox; } }
        public FollowerBox FeetCheckBox { get { return feetCheckBox; } }
        public SidesCheck SidesCheckBox { get { return sidesCheckBox; } }
        public LayerMask IgnoreCollisionLayer { get { return ignoreCollisionLayer; } }
        public LayerMask GroundMask { get { return groundMask; } }
        public LayerMask StairsMask { get { return stairsMask; } }
        public LayerMask StairTopMask { get { return stairTopMask; } }
        public float StairsVerticalOffset { get { return stairsVerticalOffset; } }
        public float StairsCheckRadius { get { return stairsCheckRadius; } }
        public FollowerAnimationClips AnimationClips { get { return animationClips; } }
    }
}
