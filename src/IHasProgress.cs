using UnityEngine.Events;

namespace Melretec
{
    /// <summary>
    /// Something whose progress runs from 0 to 1.
    /// </summary>
    public interface IHasProgress
    {
        float ProgressNormalized { get; }
        event UnityAction<float> OnProgressUpdated;
    }
}
