namespace Melretec.EKP
{
    /// <summary>
    /// What an enemy does once it has noticed the mecha.
    /// </summary>
    public enum AwareBehaviour
    {
        ApproachAndAttack,
        Flank,
        DirectApproach,
    }
}
