/*
 * Wraps FMOD's RuntimeManager so game code can create event instances and fire sounds either at a
 * world position or following a GameObject, with a string-path overload and an EventReference
 * overload for each call. The CreateEventInstance methods hand the instance back, and the caller
 * then starts, stops and releases it. The PlayAudio and PlayAudioAttached methods start a sound
 * and return nothing. Their parameterised variants build an instance by hand so a named parameter
 * can be set before start, then release it at once.
 */
using FMODUnity;
using FMOD.Studio;
using UnityEngine;

namespace Melretec.EKP
{
    public static class AudioManager
    {
        /// <summary>
        /// Event path created in place of an empty path or a null reference; both
        /// CreateEventInstance overloads log a warning and fall back to it.
        /// </summary>
        private const string NULL_EVENT_PATH = "event:/Tools/Null_Event"; 
        
        public static EventInstance CreateEventInstance(string eventPath)
        {
            if (string.IsNullOrEmpty(eventPath))
            {
                Debug.LogWarning("Event reference is empty");
                return RuntimeManager.CreateInstance(NULL_EVENT_PATH);
            }

            return RuntimeManager.CreateInstance(eventPath);
        }

        public static EventInstance CreateEventInstance(EventReference eventReference)
        {
            if (eventReference.IsNull)
            {
                Debug.LogWarning("Event reference is empty");
                return RuntimeManager.CreateInstance(NULL_EVENT_PATH);
            }

            return RuntimeManager.CreateInstance(eventReference);
        }

        /// <summary>
        /// FMOD returns the state through an out parameter, and the call's result code is discarded
        /// here, so only that out value comes back.
        /// </summary>
        public static PLAYBACK_STATE GetPlaybackState(EventInstance instance)
        {
            instance.getPlaybackState(out var state);
            return state;
        }

        public static EventDescription GetEventDescription(EventInstance instance)
        {
            instance.getDescription(out var eventDescription);
            return eventDescription;
        }

        /// <summary>
        /// When position is omitted it defaults to Vector3.zero, the world origin. Unlike
        /// CreateEventInstance, the path is not checked for being empty.
        /// </summary>
        public static void PlayAudio(string eventPath, Vector3 position = default)
        { 
            RuntimeManager.PlayOneShot(eventPath, position);
        }

        public static void PlayAudio(EventReference eventReference, Vector3 position = default)
        { 
            RuntimeManager.PlayOneShot(eventReference, position);
        }

        public static void PlayAudio(string eventPath, string parameterName,  float parameterValue, Vector3 position = default)
        {
            // The instance is built by hand rather than through PlayOneShot so the parameter can
            // be set before start.
            var instance = RuntimeManager.CreateInstance(eventPath);
            instance.set3DAttributes(RuntimeUtils.To3DAttributes(position));
            instance.setParameterByName(parameterName, parameterValue);
            instance.start();
            // Releasing right after start lets FMOD free the instance once it stops, so the sound
            // still plays to the end and no handle is left to clean up.
            instance.release();
        }

        public static void PlayAudio(EventReference eventReference, string parameterName,  float parameterValue, Vector3 position = default)
        {
            var instance = RuntimeManager.CreateInstance(eventReference);
            instance.set3DAttributes(RuntimeUtils.To3DAttributes(position));
            instance.setParameterByName(parameterName, parameterValue);
            instance.start();
            instance.release();
        }

        public static void PlayAudioAttached(string eventPath, GameObject objectSource)
        {
            RuntimeManager.PlayOneShotAttached(eventPath, objectSource);
        }
        
        public static void PlayAudioAttached(EventReference eventReference, GameObject objectSource)
        {
            RuntimeManager.PlayOneShotAttached(eventReference, objectSource);
        }
        
        public static void PlayAudioAttached(string eventPath, string parameterName,  float parameterValue, GameObject objectSource)
        {
            var instance = RuntimeManager.CreateInstance(eventPath);
            // Attaching keeps the instance's 3D position following the transform, so no
            // set3DAttributes call is needed, unlike the positional PlayAudio.
            RuntimeManager.AttachInstanceToGameObject(instance, objectSource.transform);
            instance.setParameterByName(parameterName, parameterValue);
            instance.start();
            instance.release();
        }

        public static void PlayAudioAttached(EventReference eventReference, string parameterName,  float parameterValue, GameObject objectSource)
        {
            var instance = RuntimeManager.CreateInstance(eventReference);
            RuntimeManager.AttachInstanceToGameObject(instance, objectSource.transform);
            instance.setParameterByName(parameterName, parameterValue);
            instance.start();
            instance.release();
        }
    }
}
