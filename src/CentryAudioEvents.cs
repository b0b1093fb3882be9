/*
 * Asset type for the Centry's audio events, created from the Entities/Centry/Audio Events menu; it
 * adds no members.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Melretec.EKP
{
    [CreateAssetMenu(fileName = "CentryAudioEvents", menuName = "Entities/Centry/Audio Events", order = 0)]
    public sealed class CentryAudioEvents : AudioBaseEvents
    {
    }
}
