namespace Melretec.EKP
{
    /// <summary>
    /// An object taken from a pool, told when it is spawned.
    /// </summary>
    public interface IPooledObject
    {
        void OnSpawn();
    }
}
