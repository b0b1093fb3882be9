/*
 * Player stats with one flag that IanVisual reads to pick its animator.
 */
namespace Melretec.EKP {
    using UnityEngine;

    public sealed class IanStats : BaseEntityStats {
        [SerializeField] private bool hasBionicLeg;

        public bool HasBionicLeg { get => hasBionicLeg; set => hasBionicLeg = value; }
    }
}
