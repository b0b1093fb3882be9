using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// A character that a door places at its exit.
    /// </summary>
    public interface IDoorInteractor
    {
        void ExitDoor(Vector3 position);
    }
}
