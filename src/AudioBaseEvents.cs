using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Base of an entity's set of audio events.
    /// </summary>
    public abstract class AudioBaseEvents : ScriptableObject
    {
    }
}
