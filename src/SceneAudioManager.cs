/*
 * Applies a scene's audio settings when it starts. The three inspector volumes go to the general,
 * music and SFX VCAs. The music is then stopped, changed or left playing according to playMode.
 * Each public setter writes a single VCA and can also be called after Start.
 */
using System;
using FMODUnity;
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class SceneAudioManager : MonoBehaviour
    {
        /// <summary>
        /// Choices for the scene's music on Start: silence, switch to sceneMusic, or leave whatever
        /// is already playing.
        /// </summary>
        enum MusicPlayMode
        {
            StartSilent,
            ChangeCurrentMusic,
            ContinuePreviousMusic
        }

        #region Variables

        [SerializeField] private MusicPlayMode playMode;
        [SerializeField] private EventReference sceneMusic;
        /// <summary>
        /// Range limits only the inspector slider; the setters pass any value through to
        /// AudioVcaHandler.
        /// </summary>
        [SerializeField][Range(0f,1f)] private float generalVolume = 1;
        [SerializeField][Range(0f,1f)] private float musicVolume = 1;
        [SerializeField][Range(0f,1f)] private float sfxVolume = 1;

        #endregion


        private static SceneAudioManager _current;
        public static SceneAudioManager Current => _current;

        private void Awake()
        {
            Singleton.Make(ref _current, this);
        }

        private void Start()
        {
            // Volumes are applied before the music step, whatever the play mode.
            SetGeneralVolume(generalVolume);
            SetMusicVolume(musicVolume);
            SetSfxVolume(sfxVolume);

            switch (playMode)
            {
                case MusicPlayMode.StartSilent:
                    AudioMusicHandler.StopMusic();
                    Debug.Log("Music stopped by SceneAudioManager",this);
                    break;
                case MusicPlayMode.ChangeCurrentMusic:
                    // An unset event reference keeps the previous music playing instead of
                    // stopping it.
                    if (sceneMusic.IsNull)
                    {
                        Debug.LogWarning("No music selected in SceneAudioManager previous music will continue",this);
                        break;
                    }
                    AudioMusicHandler.ChangeMusic(sceneMusic);
                    break;
                case MusicPlayMode.ContinuePreviousMusic:
                    Debug.Log("Continue previous music selected in SceneAudioManager",this);
                    break;
                default:
                    break;
            }
        }

        public void SetGeneralVolume(float volume)
        {
            AudioVcaHandler.SetVolume(AudioVcaHandler.GENERAL,volume);
        }
        
        public void SetMusicVolume(float volume)
        {
            AudioVcaHandler.SetVolume(AudioVcaHandler.MUSIC,volume);
        }
        
        public void SetSfxVolume(float volume)
        {
            AudioVcaHandler.SetVolume(AudioVcaHandler.SFX,volume);
        }
    }
}
