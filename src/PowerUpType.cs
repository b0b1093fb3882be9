namespace Melretec.EKP
{
    /// <summary>
    /// What a pickup gives the mecha.
    /// </summary>
    public enum PowerUpType
    {
        Weapon,
        Missiles,
        Shield,
    }
}
