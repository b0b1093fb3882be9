namespace Melretec.EKP
{
    /// <summary>
    /// What an attack is. InstantDeath passes guard, dodge and invulnerability.
    /// </summary>
    public enum DamageType
    {
        Melee,
        Bullet,
        Laser,
        Dash,
        Ultimate,
        InstantDeath,
    }
}
