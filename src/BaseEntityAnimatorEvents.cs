/*
 * MonoBehaviour with two public sound methods, each taking one string path argument.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class BaseEntityAnimatorEvents : MonoBehaviour
    {
        public void PlaySoundFromAudioManager(string path)
        {
        }

        public void PlaySoundWithPitchAndVolume(string path)
        {
        }
    }
}
