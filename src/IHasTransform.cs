using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Something placed in the world, reached through its transform.
    /// </summary>
    public interface IHasTransform
    {
        Transform Transform { get; }
    }
}
