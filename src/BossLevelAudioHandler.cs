/*
 * Plays a boss level's two FMOD events: the alarm starts in Start, and PlayMusic stops and
 * releases whichever instance is current and then starts the music. currentInstance tracks the one
 * that game-state changes pause and resume. States other than Gameplay and Pause stop the music,
 * but only when the mecha is dead. The handler subscribes to GameManager's state event in Start
 * and unsubscribes in OnDestroy, so GameManager.Instance must exist at both times.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

namespace Melretec.EKP
{
    public class BossLevelAudioHandler : MonoBehaviour
    {
        private EventInstance musicInstance;
        private EventInstance alarmInstance;
        private EVENT_CALLBACK endMusicCallback;
        /// <summary>
        /// EventInstance is a handle struct, so this copy refers to the same native instance as
        /// alarmInstance or musicInstance. It holds the alarm after Start and the music after
        /// PlayMusic.
        /// </summary>
        private EventInstance currentInstance;

        [field: SerializeField] public EventReference Alarm { get; private set; }

        [field: SerializeField] public EventReference Music { get; private set; }

        private void Start()
        {
            musicInstance = RuntimeManager.CreateInstance(Music);
            alarmInstance = RuntimeManager.CreateInstance(Alarm);

            musicInstance.setCallback(endMusicCallback, EVENT_CALLBACK_TYPE.STOPPED);
            // Makes the alarm current, so pause and resume act on it until PlayMusic is called.
            PlayAlarm();
            GameManager.Instance.OnStateChanged += OnGameStateChanged;
        }

        private void OnDestroy()
        {
            if (musicInstance.isValid()) musicInstance.setCallback(null);
            if (alarmInstance.isValid()) alarmInstance.setCallback(null);
            // The current instance is stopped and released here, and the music too, which is
            // still unstarted while the alarm is current.
            StopInstance(currentInstance);
            StopMusic();
            GameManager.Instance.OnStateChanged -= OnGameStateChanged;
        }

        private void OnGameStateChanged(GameState state)
        {
            switch (state)
            {
                case GameState.Gameplay:
                    currentInstance.setPaused(false);
                    break;
                case GameState.Pause:
                    currentInstance.setPaused(true);
                    break;
                default:
                    // The alarm is left as it is in this case, and so is the music while the mecha
                    // is alive.
                    if (MechaController.Instance.IsDead()) StopMusic();
                    break;
            }
        }

        public void PlayAlarm()
        {
            currentInstance = alarmInstance;
            PlayInstance(currentInstance);
        }

        public void PlayMusic()
        {
            // Fades out and releases the previous current instance, normally the alarm, before the
            // switch.
            StopInstance(currentInstance);
            currentInstance = musicInstance;
            PlayInstance(currentInstance);
        }

        public void PlayInstance(EventInstance instance)
        {
            // Skips start when the handle is invalid.
            if (instance.isValid()) instance.start();
        }

        public void StopInstance(EventInstance instance)
        {
            if (!instance.isValid()) return;

            // ALLOWFADEOUT lets the event's fade play out. release then frees the instance once it
            // has stopped, so it can't be started again.
            instance.stop(STOP_MODE.ALLOWFADEOUT);
            instance.release();
        }

        public void StopMusic() => StopInstance(musicInstance);
        public void StopAlarm() => StopInstance(alarmInstance);
    }
}
