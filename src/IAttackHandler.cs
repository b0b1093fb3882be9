namespace Melretec.EKP
{
    /// <summary>
    /// Deals an attack to what a HitBox found.
    /// </summary>
    public interface IAttackHandler
    {
        void HandleAttack(IDamageTaker damageTaker);
    }
}
