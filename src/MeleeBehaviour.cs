namespace Melretec.EKP
{
    /// <summary>
    /// How a drone strikes: a Chaser dashes at its target, InPlace swings where it stands.
    /// </summary>
    public enum MeleeBehaviour
    {
        Chaser,
        InPlace,
    }
}
