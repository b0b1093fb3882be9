/*
 * Holds the player mecha's fixed set of animation clips and turns each one into two stored values:
 * an Animator state hash and a length, which other code reads instead of the clips. Each clip
 * follows the same three-member pattern: a private serialized clip reference, a hidden serialized
 * hash property and a length property that the inspector shows with a millisecond unit. OnValidate
 * recomputes every derived value from its clip through GetName and GetLength, inherited from
 * BaseEntityClips. Because the properties are serialized, the computed numbers are saved into the
 * asset and read back at runtime, where the editor-only OnValidate callback does not run.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Hard codded clips that combat actions on the player will always use.
    /// This data is mostly used for time tweaking and animation sync.
    /// </summary>
    [CreateAssetMenu(fileName = "MechaClips", menuName = "Entities/Mecha/Clips")]
    public sealed class MechaClips : BaseEntityClips
    {
        /// <summary>
        /// Only the clip reference is meant to be set by hand; BrakeHash and BrakeLength are
        /// overwritten from it in OnValidate, so a value typed into either of them in the inspector
        /// is replaced on the next validation.
        /// </summary>
        [SerializeField] private AnimationClip brake;
        /// <summary>
        /// The field: target puts SerializeField on the property's backing field, so a property
        /// with a private setter is still saved with the asset; HideInInspector keeps the hash out
        /// of view because it is derived, not authored.
        /// </summary>
        [field: SerializeField, HideInInspector] public int BrakeHash { get; private set; }
        /// <summary>
        /// Unit(Units.Millisecond) is an Odin inspector attribute that labels the number in
        /// milliseconds; the value itself is whatever OnValidate stores, which for some clips is
        /// scaled or built from a fixed second argument to GetLength.
        /// </summary>
        [field: SerializeField, Unit(Units.Millisecond)] public float BrakeLength { get; private set; }

        /// <summary>
        /// DashBounceLength is the first length computed with an explicit second argument to
        /// GetLength, 0.5 in OnValidate, while Brake and the other dash clips use the one-argument
        /// form.
        /// </summary>
        [SerializeField] private AnimationClip dashBounce;
        [field: SerializeField, HideInInspector] public int DashBounceHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float DashBounceLength { get; private set; }

        [SerializeField] private AnimationClip dashDown;
        [field: SerializeField, HideInInspector] public int DashDownHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float DashDownLength { get; private set; }

        [SerializeField] private AnimationClip dashDownForward;
        [field: SerializeField, HideInInspector] public int DashDownForwardHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float DashDownForwardLength { get; private set; }

        [SerializeField] private AnimationClip dashForward;
        [field: SerializeField, HideInInspector] public int DashForwardHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float DashForwardLength { get; private set; }

        [SerializeField] private AnimationClip dashUp;
        [field: SerializeField, HideInInspector] public int DashUpHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float DashUpLength { get; private set; }

        [SerializeField] private AnimationClip dashUpForward;
        [field: SerializeField, HideInInspector] public int DashUpForwardHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float DashUpForwardLength { get; private set; }

        /// <summary>
        /// DieLength is computed with 2.375 as the second argument to GetLength, the largest fixed
        /// value passed in OnValidate.
        /// </summary>
        [SerializeField] private AnimationClip die;
        [field: SerializeField, HideInInspector] public int DieHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float DieLength { get; private set; }

        /// <summary>
        /// The three dodge lengths below are not stored as GetLength returns them; OnValidate
        /// halves each result before saving it.
        /// </summary>
        [SerializeField] private AnimationClip dodgeGround;
        [field: SerializeField, HideInInspector] public int DodgeGroundHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float DodgeGroundLength { get; private set; }

        [SerializeField] private AnimationClip dodgeGroundCarWheel;
        [field: SerializeField, HideInInspector] public int DodgeGroundCarWheelHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float DodgeGroundCarWheelLength { get; private set; }

        /// <summary>
        /// Unlike the two ground dodges, the air dodge passes a fixed 0.5 to GetLength rather than
        /// its own previous length.
        /// </summary>
        [SerializeField] private AnimationClip dodgeAir;
        [field: SerializeField, HideInInspector] public int DodgeAirHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float DodgeAirLength { get; private set; }

        [SerializeField] private AnimationClip fall;
        [field: SerializeField, HideInInspector] public int FallHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float FallLength { get; private set; }

        [SerializeField] private AnimationClip guard;
        [field: SerializeField, HideInInspector] public int GuardHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float GuardLength { get; private set; }

        [SerializeField] private AnimationClip airGuard;
        [field: SerializeField, HideInInspector] public int AirGuardHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float AirGuardLength { get; private set; }

        [SerializeField] private AnimationClip idle;
        [field: SerializeField, HideInInspector] public int IdleHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float IdleLength { get; private set; }

        /// <summary>
        /// The jump clip's length is exposed as JumpLength, without the Ground part that its hash
        /// name carries.
        /// </summary>
        [SerializeField] private AnimationClip jumpGround;
        [field: SerializeField, HideInInspector] public int JumpGroundHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float JumpLength { get; private set; }

        [SerializeField] private AnimationClip jumpAir;
        [field: SerializeField, HideInInspector] public int JumpAirHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float JumpAirLength { get; private set; }

        [SerializeField] private AnimationClip land;
        [field: SerializeField, HideInInspector] public int LandHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float LandLength { get; private set; }

        /// <summary>
        /// ShootMissiles is declared here but computed last in OnValidate; this is harmless because
        /// each block reads only its own clip and its own length.
        /// </summary>
        [SerializeField] private AnimationClip shootMissiles;
        [field: SerializeField, HideInInspector] public int ShootMissilesHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float ShootMissilesLength { get; private set; }

        [SerializeField] private AnimationClip strongMelee;
        [field: SerializeField, HideInInspector] public int StrongMeleeHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float StrongMeleeLength { get; private set; }

        [SerializeField] private AnimationClip meleeAir1;
        [field: SerializeField, HideInInspector] public int MeleeAir1Hash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float MeleeAir1Length { get; private set; }

        [SerializeField] private AnimationClip meleeAir2;
        [field: SerializeField, HideInInspector] public int MeleeAir2Hash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float MeleeAir2Length { get; private set; }

        [SerializeField] private AnimationClip meleeAir3;
        [field: SerializeField, HideInInspector] public int MeleeAir3Hash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float MeleeAir3Length { get; private set; }

        [SerializeField] private AnimationClip meleeAirDown;
        [field: SerializeField, HideInInspector] public int MeleeAirDownHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float MeleeAirDownLength { get; private set; }

        [SerializeField] private AnimationClip meleeAirUp;
        [field: SerializeField, HideInInspector] public int MeleeAirUpHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float MeleeAirUpLength { get; private set; }

        [SerializeField] private AnimationClip meleeGround1;
        [field: SerializeField, HideInInspector] public int MeleeGround1Hash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float MeleeGround1Length { get; private set; }

        [SerializeField] private AnimationClip meleeGround2;
        [field: SerializeField, HideInInspector] public int MeleeGround2Hash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float MeleeGround2Length { get; private set; }

        [SerializeField] private AnimationClip meleeGround3;
        [field: SerializeField, HideInInspector] public int MeleeGround3Hash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float MeleeGround3Length { get; private set; }

        [SerializeField] private AnimationClip parry;
        [field: SerializeField, HideInInspector] public int ParryHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float ParryLength { get; private set; }

        [SerializeField] private AnimationClip takeDamageGround;
        [field: SerializeField, HideInInspector] public int TakeDamageGroundHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float TakeDamageGroundLength { get; private set; }

        [SerializeField] private AnimationClip takeDamageAir;
        [field: SerializeField, HideInInspector] public int TakeDamageAirHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float TakeDamageAirLength { get; private set; }

        /// <summary>
        /// The clip field is named turnaround while both properties use TurnAround; OnValidate
        /// links them explicitly.
        /// </summary>
        [SerializeField] private AnimationClip turnaround;
        [field: SerializeField, HideInInspector] public int TurnAroundHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float TurnAroundLength { get; private set; }

        [SerializeField] private AnimationClip ultimateAnticipation;
        [field: SerializeField, HideInInspector] public int UltimateAnticipationHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float UltimateAnticipationLength { get; private set; }

        [SerializeField] private AnimationClip ultimate;
        [field: SerializeField, HideInInspector] public int UltimateHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float UltimateLength { get; private set; }

        [SerializeField] private AnimationClip wallClimb;
        [field: SerializeField, HideInInspector] public int WallClimbHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float WallClimbLength { get; private set; }

        [SerializeField] private AnimationClip walk;
        [field: SerializeField, HideInInspector] public int WalkHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float WalkLength { get; private set; }

        [SerializeField] private AnimationClip startWalk;
        [field: SerializeField, HideInInspector] public int StartWalkHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float StartWalkLength { get; private set; }

        [SerializeField] private AnimationClip wallJump;
        [field: SerializeField, HideInInspector] public int WallJumpHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float WallJumpLength { get; private set; }

        [SerializeField] private AnimationClip wallSlide;
        [field: SerializeField, HideInInspector] public int WallSlideHash { get; private set; }
        [field: SerializeField, Unit(Units.Millisecond)] public float WallSlideLength { get; private set; }


        /// <summary>
        /// Unity calls OnValidate in the editor when the asset is loaded or a value is changed in
        /// the inspector. Each block first hashes the name that GetName gives for its clip with
        /// Animator.StringToHash, so callers can pass an int to Animator methods instead of a
        /// string. It then stores GetLength's result as the length. No block reads another block's
        /// values, so the blocks can be reordered freely.
        /// </summary>
        private void OnValidate()
        {

            // The hash is only as good as the name GetName returns for brake; if that name does
            // not match an Animator state, any Animator call made with BrakeHash will not find
            // that state.
            BrakeHash = Animator.StringToHash(GetName(brake));
            BrakeLength = GetLength(brake);

            DashBounceHash = Animator.StringToHash(GetName(dashBounce));
            // The second argument 0.5 is passed to GetLength here, while the neighbouring dash
            // blocks use the one-argument form.
            DashBounceLength = GetLength(dashBounce, 0.5f);

            DashDownHash = Animator.StringToHash(GetName(dashDown));
            DashDownLength = GetLength(dashDown);

            DashDownForwardHash = Animator.StringToHash(GetName(dashDownForward));
            DashDownForwardLength = GetLength(dashDownForward);

            DashForwardHash = Animator.StringToHash(GetName(dashForward));
            DashForwardLength = GetLength(dashForward);

            DashUpHash = Animator.StringToHash(GetName(dashUp));
            DashUpLength = GetLength(dashUp);

            DashUpForwardHash = Animator.StringToHash(GetName(dashUpForward));
            DashUpForwardLength = GetLength(dashUpForward);

            DieHash = Animator.StringToHash(GetName(die));
            // Die passes 2.375 to GetLength; together with the other constants in this method, it
            // is the only place these numbers appear in the code.
            DieLength = GetLength(die, 2.375f);

            DodgeGroundHash = Animator.StringToHash(GetName(dodgeGround));
            // GetLength receives the current DodgeGroundLength, which is read before this
            // assignment replaces it, and the result is then halved. For example, a result of 0.8
            // is saved as 0.4.
            DodgeGroundLength = GetLength(dodgeGround, DodgeGroundLength) / 2; // Calculated dodge requires half the length

            DodgeGroundCarWheelHash = Animator.StringToHash(GetName(dodgeGroundCarWheel));
            // Same pattern as the ground dodge: the car-wheel dodge passes its own previous length
            // as the second argument and stores half the result, so a result of 0.6 is saved as
            // 0.3.
            DodgeGroundCarWheelLength = GetLength(dodgeGroundCarWheel, DodgeGroundCarWheelLength) / 2; // Calculated dodge requires half the length

            DodgeAirHash = Animator.StringToHash(GetName(dodgeAir));
            // Here the second argument is the constant 0.5 instead of the previous length, and the
            // result is still halved. If GetLength returns 0.5, DodgeAirLength becomes 0.25.
            DodgeAirLength = GetLength(dodgeAir, 0.5f) / 2; // Calculated dodge requires half the length

            FallHash = Animator.StringToHash(GetName(fall));
            FallLength = GetLength(fall);

            GuardHash = Animator.StringToHash(GetName(guard));
            GuardLength = GetLength(guard);

            // Ground guard and air guard are separate clips with separate hashes and lengths;
            // neither value is derived from the other.
            AirGuardHash = Animator.StringToHash(GetName(airGuard));
            AirGuardLength = GetLength(airGuard);

            IdleHash = Animator.StringToHash(GetName(idle));
            IdleLength = GetLength(idle);

            JumpGroundHash = Animator.StringToHash(GetName(jumpGround));
            // JumpLength is computed from jumpGround, which matches the field declaration, even
            // though its name omits Ground.
            JumpLength = GetLength(jumpGround);

            JumpAirHash = Animator.StringToHash(GetName(jumpAir));
            JumpAirLength = GetLength(jumpAir);

            LandHash = Animator.StringToHash(GetName(land));
            // The land block passes 0.35, the smallest fixed value used outside the melee blocks.
            LandLength = GetLength(land, 0.35f); // This seems to be a static and stable length for land that needs preset

            StrongMeleeHash = Animator.StringToHash(GetName(strongMelee));
            // The strong melee and the numbered air melees use the one-argument form; only the
            // directional air melees and two of the ground melees pass a fixed value.
            StrongMeleeLength = GetLength(strongMelee);

            MeleeAir1Hash = Animator.StringToHash(GetName(meleeAir1));
            MeleeAir1Length = GetLength(meleeAir1);

            MeleeAir2Hash = Animator.StringToHash(GetName(meleeAir2));
            MeleeAir2Length = GetLength(meleeAir2);

            MeleeAir3Hash = Animator.StringToHash(GetName(meleeAir3));
            MeleeAir3Length = GetLength(meleeAir3);

            MeleeAirDownHash = Animator.StringToHash(GetName(meleeAirDown));
            MeleeAirDownLength = GetLength(meleeAirDown, 0.41f); // Truncated clip missing some animation frames

            MeleeAirUpHash = Animator.StringToHash(GetName(meleeAirUp));
            MeleeAirUpLength = GetLength(meleeAirUp, 0.41f); // Truncated clip missing some animation frames

            MeleeGround1Hash = Animator.StringToHash(GetName(meleeGround1));
            // The ground combo does not share one constant: step 1 passes 0.26, step 2 passes none
            // and step 3 passes 0.46.
            MeleeGround1Length = GetLength(meleeGround1, 0.26f); // Truncated clip missing some animation frames

            MeleeGround2Hash = Animator.StringToHash(GetName(meleeGround2));
            MeleeGround2Length = GetLength(meleeGround2);

            MeleeGround3Hash = Animator.StringToHash(GetName(meleeGround3));
            MeleeGround3Length = GetLength(meleeGround3, 0.46f); // Truncated clip missing some animation frames

            ParryHash = Animator.StringToHash(GetName(parry));
            ParryLength = GetLength(parry);

            TakeDamageGroundHash = Animator.StringToHash(GetName(takeDamageGround));
            // Ground and air damage reactions both pass 0.4, so their lengths are computed the
            // same way from different clips.
            TakeDamageGroundLength = GetLength(takeDamageGround, 0.4f); // Truncated clip missing some animation frames

            TakeDamageAirHash = Animator.StringToHash(GetName(takeDamageAir));
            TakeDamageAirLength = GetLength(takeDamageAir, 0.4f); // Truncated clip missing some animation frames

            // TurnAroundHash and TurnAroundLength come from the lowercase turnaround field, the
            // only pair whose property and field names differ in capitalization.
            TurnAroundHash = Animator.StringToHash(GetName(turnaround));
            TurnAroundLength = GetLength(turnaround);

            UltimateAnticipationHash = Animator.StringToHash(GetName(ultimateAnticipation));
            // The ultimate anticipation passes 0.4 to GetLength, while the ultimate itself uses
            // the one-argument form.
            UltimateAnticipationLength = GetLength(ultimateAnticipation, 0.4f);

            UltimateHash = Animator.StringToHash(GetName(ultimate));
            UltimateLength = GetLength(ultimate);

            WalkHash = Animator.StringToHash(GetName(walk));
            // The walk and start-walk clips are handled separately, so the start clip has its own
            // hash and length.
            WalkLength = GetLength(walk);

            StartWalkHash = Animator.StringToHash(GetName(startWalk));
            StartWalkLength = GetLength(startWalk);

            WallClimbHash = Animator.StringToHash(GetName(wallClimb));
            // The wall blocks appear here in climb, jump, slide order, while the declarations put
            // climb before walk; each block stays tied to its own clip field.
            WallClimbLength = GetLength(wallClimb);

            WallJumpHash = Animator.StringToHash(GetName(wallJump));            
            WallJumpLength = GetLength(wallJump);

            WallSlideHash = Animator.StringToHash(GetName(wallSlide));
            WallSlideLength = GetLength(wallSlide);

            // Because it is last, ShootMissiles is computed after every other block, but nothing
            // above depends on it and it depends on nothing above.
            ShootMissilesHash = Animator.StringToHash(GetName(shootMissiles));
            ShootMissilesLength = GetLength(shootMissiles);
        }
    }
}
