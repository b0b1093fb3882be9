using UnityEngine;
using FMODUnity;
namespace Melretec.EKP
{
    /// <summary>
    /// A data base file that contains all the events related to the player's sounds.
    /// </summary>
    [CreateAssetMenu(fileName = "IanAudioEvents", menuName = "Entities/Ian/Audio Events")]
    public sealed class IanAudioEvents : AudioBaseEvents
    {
        //The FMOD event reference for the player's walk.
        [field: SerializeField] public EventReference Walk { get; private set; }
        //The FMOD event reference for the player's walk with crutch
        [field: SerializeField] public EventReference CrutchWalk { get; private set; }
        //The FMOD event reference for the player's jump.
        [field: SerializeField] public EventReference Jump { get; private set; }
        //The FMOD event reference for the player's landing.
        [field: SerializeField] public EventReference Land { get; private set; }
        //The FMOD event reference for the player's turn around.
        [field: SerializeField] public EventReference TurnAround { get; private set; }
    }
}
