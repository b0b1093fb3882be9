/*
 * Sealed Centry audio handler adding nothing to BaseEntityAudioHandler.
 */
using FMODUnity;
using Melretec;
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class CentryAudioHandler : BaseEntityAudioHandler
    {
    }
}
