namespace Melretec.EKP
{
    /// <summary>
    /// What an enemy does before it notices the mecha.
    /// </summary>
    public enum UnawareBehaviour
    {
        Idle,
    }
}
