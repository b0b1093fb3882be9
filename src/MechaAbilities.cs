/*
 * Defines an asset, made from the editor's Create menu, that holds a mecha's four ability slots:
 * three regular abilities and an ultimate, each readable but not settable from code. Each slot is
 * a struct, so a property read returns a copy, and changing that copy does not change the asset.
 */
using UnityEngine;

namespace Melretec.EKP
{
    [CreateAssetMenu(fileName = "MechaAbilities", menuName = "Entities/Mecha/Abilities")]
    public sealed class MechaAbilities : ScriptableObject
    {
        [SerializeField]
        private MechaAbility abilityA;

        [SerializeField]
        private MechaAbility abilityB;

        [SerializeField]
        private MechaAbility abilityC;

        [SerializeField]
        private MechaAbility abilityUltimate;

        public MechaAbility AbilityA => abilityA;

        public MechaAbility AbilityB => abilityB;

        public MechaAbility AbilityC => abilityC;

        public MechaAbility AbilityUltimate => abilityUltimate;
    }

    /// <summary>
    /// Pairs an icon, an unlocked flag and an input command, all set in the Inspector and read-only
    /// at runtime.
    /// </summary>
    [System.Serializable]
    public struct MechaAbility
    {
        [SerializeField]
        private Sprite icon;

        [SerializeField]
        private bool unlocked;

        [SerializeField]
        private InputCommand inputCommand;

        public Sprite Icon => icon;

        public bool Unlocked => unlocked;

        public InputCommand InputCommand => inputCommand;
    }
}
