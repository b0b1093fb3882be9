/*
 * Defines an asset, made from the editor's Create menu, that maps each mecha action to an FMOD
 * event reference picked in the Inspector. Because it derives from AudioBaseEvents,
 * MechaAudioHandler reaches it through the entity's base audio-events reference and downcasts it.
 */
using FMODUnity;
using UnityEngine;

namespace Melretec.EKP
{
    [CreateAssetMenu(fileName ="MechaAudioEvents" , menuName ="Entities/Mecha/Audio Events")]
    public sealed class MechaAudioEvents : AudioBaseEvents
    {
        #region Properties
        /// <summary>
        /// The field: target makes Unity serialize each auto-property's backing field, so the
        /// Inspector can assign the value even though the setter is private.
        /// </summary>
        [field: SerializeField]
        public EventReference FootSteps { get; private set; }

        /// <summary>
        /// Played by MechaAudioHandler as a held instance that receives the jump time and jump
        /// count while the jump lasts.
        /// </summary>
        [field: SerializeField]
        public EventReference Jump { get; private set; }

        [field: SerializeField]
        public EventReference Land { get; private set; }

        [field: SerializeField]
        public EventReference Fall { get; private set; }

        /// <summary>
        /// Held as an instance whose action-time parameter is clamped to 0..1 before it is set.
        /// </summary>
        [field: SerializeField]
        public EventReference TurnAround { get; private set; }

        [field: SerializeField]
        public EventReference Brake { get; private set; }

        [field: SerializeField]
        public EventReference WallSlide { get; private set; }

        [field: SerializeField]
        public EventReference AttackGun { get; private set; }

        [field: SerializeField]
        public EventReference AttackGunDamage { get; private set; }

        /// <summary>
        /// Played together with a melee parameter value taken from the combo count.
        /// </summary>
        [field: SerializeField]
        public EventReference AttackMelee { get; private set; }

        [field: SerializeField]
        public EventReference Ultimate { get; private set; }

        [field: SerializeField]
        public EventReference Hurt { get; private set; }

        [field: SerializeField]
        public EventReference Heal { get; private set; }

        [field: SerializeField]
        public EventReference Dash { get; private set; }

        /// <summary>
        /// This is the reference PlayGunShot plays.
        /// </summary>
        [field: SerializeField]
        public EventReference Gun { get; private set; }

        [field: SerializeField]
        public EventReference BreakShield { get; private set; }

        [field: SerializeField]
        public EventReference ShieldImpact { get; private set; }

        [field: SerializeField]
        public EventReference LoadWeapon { get; private set; }

        [field: SerializeField]
        public EventReference Damage { get; private set; }

        [field: SerializeField]
        public EventReference MissilesLaunch { get; private set; }

        [field: SerializeField]
        public EventReference Death { get; private set; }
        #endregion
    }
}
