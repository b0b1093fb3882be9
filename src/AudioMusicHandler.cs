using FMOD.Studio;
using FMODUnity;

namespace Melretec.EKP
{
    /// <summary>
    /// Keeps one music instance playing across scenes.
    /// </summary>
    public static class AudioMusicHandler
    {
        private static EventInstance _musicInstance;
        private static EventReference _currentMusic;

        /// <summary>
        /// Stops the current music and starts this one. The same music keeps playing.
        /// </summary>
        public static void ChangeMusic(EventReference music)
        {
            if (_musicInstance.isValid() && _currentMusic.Equals(music)) return;

            StopMusic();
            _musicInstance = AudioManager.CreateEventInstance(music);
            _musicInstance.start();
            _currentMusic = music;
        }

        /// <summary>
        /// Fades the music out and frees it.
        /// </summary>
        public static void StopMusic()
        {
            if (!_musicInstance.isValid()) return;

            _musicInstance.stop(STOP_MODE.ALLOWFADEOUT);
            _musicInstance.release();
            _musicInstance = default;
            _currentMusic = default;
        }
    }
}
