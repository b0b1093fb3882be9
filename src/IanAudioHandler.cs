using UnityEngine;
namespace Melretec.EKP
{
    /// <summary>
    /// The class handler that handles all the audios from the player.
    /// </summary>
    public sealed class IanAudioHandler : BaseEntityAudioHandler 
    {
        private IanAudioEvents _audioEvents;
        /// <summary>
        /// Returns null if the settings hold a different audio events type; the Play methods would
        /// then throw.
        /// </summary>
        private void Start() => _audioEvents = entitySettings.EntityAudioEvents as IanAudioEvents;
        /// <summary>
        /// Plays the walk audio event.
        /// </summary>
        public void PlayWalk() => AudioManager.PlayAudio(_audioEvents.Walk, Vector2.zero);
        /// <summary>
        /// Plays the jump audio event.
        /// </summary>
        public void PlayJump() => AudioManager.PlayAudio(_audioEvents.Jump, Vector2.zero);
        /// <summary>
        /// Plays the land audio event.
        /// </summary>
        public void PlayLand() => AudioManager.PlayAudio(_audioEvents.Land, Vector2.zero);
        /// <summary>
        /// Plays the turn around audio event.
        /// </summary>
        public void PlayTurnAround() => AudioManager.PlayAudio(_audioEvents.TurnAround, Vector2.zero);
    }
}
