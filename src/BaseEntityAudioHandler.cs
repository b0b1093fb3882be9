/*
 * Base component for an entity's audio: subclasses override the create, start, stop and release
 * hooks, whose base versions do nothing. On destroy it stops and then releases, in that order.
 * GetEntitySettings copies settings from the nearest BaseEntityController on this object or a
 * parent.
 */
using FMODUnity;
using FMOD.Studio;

namespace Melretec.EKP
{
    using UnityEngine;

    public abstract class BaseEntityAudioHandler : MonoBehaviour
    {
        [SerializeField]
        protected BaseEntitySettings entitySettings;
        protected virtual void OnDestroy()
        {
            StopEntityAudioInstances();
            ReleaseEntityAudioInstances();
        }

        public virtual void CreateEntityAudioInstances(){}
        public virtual void ReleaseEntityAudioInstances(){}
        public virtual void StartEntityAudioInstances(){}
        /// <summary>
        /// Defaults to an immediate stop, which is the mode OnDestroy uses.
        /// </summary>
        public virtual void StopEntityAudioInstances(STOP_MODE stopMode = STOP_MODE.IMMEDIATE){}
        protected void GetEntitySettings()
        {
            var entity = GetComponentInParent<BaseEntityController>();
            if (entity)
            {
                entitySettings = entity.Settings;
            }
        }
    }
}
