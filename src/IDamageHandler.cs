namespace Melretec.EKP
{
    /// <summary>
    /// The owner of a HurtBox, which decides what a hit does.
    /// </summary>
    public interface IDamageHandler
    {
        HitInfo HandleDamage(AttackInfo info);
    }
}
