using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// A mover that a DirectionalTrigger asks which way it is heading.
    /// </summary>
    public interface ITriggerInteractor
    {
        Vector2 GetDirection();
    }
}
