/*
 * Plays UI sounds in response to UIManager's selection-change and submit events. Awake creates
 * three FMOD event instances once, from the sounds named in UISettings. OnEnable attaches the
 * handlers, OnDisable detaches them, and OnDestroy releases the instances. A selection change
 * starts the select sound, and a submit starts the success or the failure sound depending on its
 * flag.
 */
using FMOD.Studio;
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class UIAudio : MonoBehaviour
    {
        private static UIAudio _instance;

        private GameObject _currentSelectedObject;

        private EventInstance _selectAudioEvent;
        private EventInstance _submitAudioEvent;
        private EventInstance _submitFailAudioEvent;

        private void Awake()
        {
            // When Singleton.Make returns false, Awake returns here and no event instances are
            // created.
            if (!Singleton.Make(ref _instance, this))
                return;

            _selectAudioEvent = AudioManager.CreateEventInstance(UISettings.SelectAudioEvent);
            _submitAudioEvent = AudioManager.CreateEventInstance(UISettings.SubmitAudioEvent);
            _submitFailAudioEvent = AudioManager.CreateEventInstance(UISettings.SubmitFailAudioEvent);
        }

        private void OnDestroy()
        {
            _selectAudioEvent.release();
            _submitAudioEvent.release();
            _submitFailAudioEvent.release();
        }

        private void OnEnable()
        {
            UIManager.OnSelectedChanged += OnSelectedChanged;
            UIManager.OnSubmit += OnSubmit;
        }

        private void OnDisable()
        {
            UIManager.OnSelectedChanged -= OnSelectedChanged;
            UIManager.OnSubmit -= OnSubmit;
        }

        private void OnSelectedChanged(GameObject selectedObject)
        {
            // The selected object is not read, so every selection change plays the same sound.
            _selectAudioEvent.start();
        }

        private void OnSubmit(bool success)
        {
            if (success)
            {
                _submitAudioEvent.start();
            }
            else
            {
                _submitFailAudioEvent.start();
            }
        }
    }
}
