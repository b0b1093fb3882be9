/*
 * Exposes two public methods that each play one inspector-assigned FMOD event through
 * AudioManager, one for a panel being shown and one for it being hidden.
 */
using FMODUnity;
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class AudioUIPanel : MonoBehaviour
    {
        [SerializeField] private EventReference OnUIPanelShowAudioEvent;
        [SerializeField] private EventReference OnUIPanelHideAudioEvent;

        public void PlayAudioOnPanelShow()
        {
            AudioManager.PlayAudio(OnUIPanelShowAudioEvent);
        }

        public void PlayAudioOnPanelHide()
        {
            AudioManager.PlayAudio(OnUIPanelHideAudioEvent);
        }
    }
}
