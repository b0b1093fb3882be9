using UnityEngine;
using Sirenix.OdinInspector;
namespace Melretec.EKP
{
    /// <summary>
    /// Creates a data asset file for all of the player clips.
    /// </summary>
    [CreateAssetMenu(fileName = "IanClips", menuName = "Entities/Ian/Clips")]
    public sealed class IanAnimationClips : BaseEntityClips
    {
        /// <summary>
        /// The idle animation facing right.
        /// </summary>
        [Tooltip("The Idle animation facing right.")]
        [SerializeField] private AnimationClip idleRight;
        /// <summary>
        /// The idle animation facing left.
        /// </summary>
        [Tooltip("The Idle animation facing left.")]
        [SerializeField] private AnimationClip IdleLeft;
        /// <summary>
        /// The turning to the right animation. <br/>
        /// Used when the player goes from idle to walking right.
        /// </summary>
        [Tooltip("The turning to the right animation. \nUsed when the player goes from idle to walking right.")]
        [SerializeField] private AnimationClip TurnRight;
        /// <summary>
        /// The turning to the left animation. <br/>
        /// Used when the player goes from idle to walking right.
        /// </summary>
        [Tooltip("The turning to the left animation. \nUsed when the player goes from idle to walking right.")]
        [SerializeField] private AnimationClip TurnLeft;
        /// <summary>
        /// The walking to the right animation.
        /// </summary>
        [Tooltip("The walking to the right animation.")]
        [SerializeField] private AnimationClip WalkRight;
        /// <summary>
        /// The walking to the left animation.
        /// </summary>
        [Tooltip("The walking to the left animation.")]
        [SerializeField] private AnimationClip WalkLeft;
        /// <summary>
        /// The walking up stairs animation.
        /// </summary>
        [Tooltip("The walking up stairs animation.")]
        [SerializeField] private AnimationClip StairsUp;
        /// <summary>
        /// The walking down stairs animation.
        /// </summary>
        [Tooltip("The walking down stairs animation.")]
        [SerializeField] private AnimationClip StairsDown;
        /// <summary>
        /// The jumping to the right animation.
        /// </summary>
        [Tooltip("The jumping to the right animation.")]
        [SerializeField] private AnimationClip JumpRight;
        /// <summary>
        /// The jumping to the left animation.
        /// </summary>
        [Tooltip("The jumping to the left animation.")]
        [SerializeField] private AnimationClip JumpLeft;
        /// <summary>
        /// The landing to the left animation.
        /// </summary>
        [Tooltip("The landing to the left animation.")]
        [SerializeField] private AnimationClip landLeft;
        /// <summary>
        /// The landing to the right animation.
        /// </summary>
        [Tooltip("The landing to the right animation.")]
        [SerializeField] private AnimationClip landRight;
        /// <summary>
        /// The turning around to the right animation animation. <br/>
        /// used when the player is running one direction and changes direction.
        /// </summary>
        [Tooltip("The turning around to the right animation animation. \n used when the player is running one direction and changes direction.")]
        [SerializeField] private AnimationClip TurnAroundRight;
        /// <summary>
        /// The turning around to the left animation animation. <br/>
        /// used when the player is running one direction and changes direction.
        /// </summary>
        [Tooltip("The turning around to the left animation animation. \n used when the player is running one direction and changes direction.")]
        [SerializeField] private AnimationClip TurnAroundLeft;
        #region Properties
        /// <summary>
        /// The hash and length pairs are filled by OnValidate and serialized, so at runtime they
        /// hold whatever was saved the last time the asset was validated in the editor.
        /// </summary>
        [field: SerializeField, HideInInspector] public int IdleRightHash { get; private set; }
        [field: SerializeField, Unit(Units.Second)] public float IdleRightLength { get; private set; }
        [field: SerializeField, HideInInspector] public int IdleLeftHash { get; private set; }
        [field: SerializeField, Unit(Units.Second)] public float IdleLeftLength { get; private set; }
        [field: SerializeField, HideInInspector] public int TurnRightHash { get; private set; }
        [field: SerializeField, Unit(Units.Second)] public float TurnRightLength { get; private set; }
        [field: SerializeField, HideInInspector] public int TurnLeftHash { get; private set; }
        [field: SerializeField, Unit(Units.Second)] public float TurnLeftLength { get; private set; }
        [field: SerializeField, HideInInspector] public int WalkRightHash { get; private set; }
        [field: SerializeField, Unit(Units.Second)] public float WalkRightLength { get; private set; }
        [field: SerializeField, HideInInspector] public int WalkLeftHash { get; private set; }
        [field: SerializeField, Unit(Units.Second)] public float WalkLeftLength { get; private set; }
        [field: SerializeField, HideInInspector] public int StairsUpHash { get; private set; }
        [field: SerializeField, Unit(Units.Second)] public float StairsUpLength { get; private set; }
        [field: SerializeField, HideInInspector] public int StairsDownHash { get; private set; }
        [field: SerializeField, Unit(Units.Second)] public float StairsDownLength { get; private set; }
        [field: SerializeField, HideInInspector] public int JumpRightHash { get; private set; }
        [field: SerializeField, Unit(Units.Second)] public float JumpRightLength { get; private set; }
        [field: SerializeField, HideInInspector] public int JumpLeftHash { get; private set; }
        [field: SerializeField, Unit(Units.Second)] public float JumpLeftLength { get; private set; }
        [field: SerializeField, HideInInspector] public int LandLeftHash { get; private set; }
        [field: SerializeField, Unit(Units.Second)] public float LandLeftLength { get; private set; }
        [field: SerializeField, HideInInspector] public int LandRightHash { get; private set; }
        [field: SerializeField, Unit(Units.Second)] public float LandRightLength { get; private set; }
        [field: SerializeField, HideInInspector] public int TurnAroundRightHash { get; private set; }
        [field: SerializeField, Unit(Units.Second)] public float TurnAroundRightLength { get; private set; }
        [field: SerializeField, HideInInspector] public int TurnAroundLeftHash { get; private set; }
        [field: SerializeField, Unit(Units.Second)] public float TurnAroundLeftLength { get; private set; }
        #endregion
        /// <summary>
        /// Gets all the animation names from all the clips
        /// </summary>
        private void OnValidate()
        {
            // Each hash comes from the clip name via GetName, so renaming a clip changes its hash
            // until the asset is revalidated.
            IdleRightHash =			    Animator.StringToHash(GetName(idleRight));
            IdleRightLength =		    GetLength(idleRight);
            IdleLeftHash =			    Animator.StringToHash(GetName(IdleLeft));
            IdleLeftLength =		    GetLength(IdleLeft);
            TurnRightHash =			    Animator.StringToHash(GetName(TurnRight));
            TurnRightLength =		    GetLength(TurnRight);
            TurnLeftHash =			    Animator.StringToHash(GetName(TurnLeft));
            TurnLeftLength =		    GetLength(TurnLeft);
            WalkRightHash =			    Animator.StringToHash(GetName(WalkRight));
            WalkRightLength =		    GetLength(WalkRight);
            WalkLeftHash =			    Animator.StringToHash(GetName(WalkLeft));
            WalkLeftLength =		    GetLength(WalkLeft);
            StairsUpHash =              Animator.StringToHash(GetName(StairsUp));
            StairsUpLength =            GetLength(StairsUp);
            StairsDownHash =            Animator.StringToHash(GetName(StairsDown));
            StairsDownLength =          GetLength(StairsDown);
            LandLeftHash =			    Animator.StringToHash(GetName(landLeft));
            // Landing clips pass 0.2 to GetLength while every other clip uses the default.
            LandLeftLength =		    GetLength(landLeft, 0.2f);
            LandRightHash =			    Animator.StringToHash(GetName(landRight));
            LandRightLength =		    GetLength(landRight, 0.2f);
            TurnAroundRightHash =	    Animator.StringToHash(GetName(TurnAroundRight));
            TurnAroundRightLength =     GetLength(TurnAroundRight);
            TurnAroundLeftHash =	    Animator.StringToHash(GetName(TurnAroundLeft));
            TurnAroundLeftLength =	    GetLength(TurnAroundLeft);
            JumpRightHash =			    Animator.StringToHash(GetName(JumpRight));
            JumpRightLength =		    GetLength(JumpRight);
            JumpLeftHash =			    Animator.StringToHash(GetName(JumpLeft));
            JumpLeftLength =		    GetLength(JumpLeft);
        }
    }
}
