/*
 * Plays a mecha's sound effects through AudioManager, using the FMOD event references in the
 * entity's MechaAudioEvents asset. Short sounds are fired once through PlayAudio, some at the
 * object's world position. Jump, fall, turn-around, brake and wall-slide sounds are kept as event
 * instances, so they can last as long as the action, take parameter updates and be stopped later.
 * Each of these is used in the order Start, then optionally Change, then Stop. By default, Stop
 * lets the sound fade out and then releases the instance.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class MechaAudioHandler : BaseEntityAudioHandler
    {
        #region Serialized Fields
        /// <summary>
        /// These parameter names must match the ones defined on the FMOD events, because they are
        /// only passed by name.
        /// </summary>
        [Tooltip("Audio Parameter used to count the melee attack")]
        [SerializeField]
        private string meleeParameter;

        /// <summary>
        /// Shared by the jump and turn-around instances, and each one writes its own action time
        /// into it.
        /// </summary>
        [Tooltip("Audio Parameter used to determinate the time taken by an action")]
        [SerializeField]
        private string actionTimeParameter;

        [Tooltip("Audio parameter used to count the jumps")]
        [SerializeField]
        private string jumpCountParameter;
        #endregion

        #region Private Fields
        private MechaAudioEvents _audioEvents;

        /// <summary>
        /// Each Start method overwrites its handle with a new instance, so Change, Stop and the
        /// bulk methods below act on the most recent one.
        /// </summary>
        private EventInstance _jumpEventInstance,
                              _fallEventInstance,
                              _turnAroundEventInstance,
                              _brakeEventInstance,
                              _wallSlideEventInstance,
                              _gunshotEventInstance;
        #endregion

        #region MonoBehavior Methods
        void Start()
        {
            // The as cast leaves _audioEvents null if the entity's events asset is not a
            // MechaAudioEvents, and every play method would then throw.
            _audioEvents = entitySettings.EntityAudioEvents as MechaAudioEvents;
        }
        #endregion

        #region Audio Event Instance Management
        /// <summary>
        /// Stops every held instance at once, immediately by default, but does not release any of
        /// them.
        /// </summary>
        public override void StopEntityAudioInstances(STOP_MODE stopMode = STOP_MODE.IMMEDIATE)
        {
            _jumpEventInstance.stop(stopMode);
            _fallEventInstance.stop(stopMode);
            _turnAroundEventInstance.stop(stopMode);
            _brakeEventInstance.stop(stopMode);
            _wallSlideEventInstance.stop(stopMode);
            _gunshotEventInstance.stop(stopMode);
        }

        /// <summary>
        /// FMOD destroys a released instance only after it stops, so a sound that is still playing
        /// finishes first.
        /// </summary>
        public override void ReleaseEntityAudioInstances()
        {
            _jumpEventInstance.release();
            _fallEventInstance.release();
            _turnAroundEventInstance.release();
            _brakeEventInstance.release();
            _wallSlideEventInstance.release();
            _gunshotEventInstance.release();
        }
        #endregion

        #region Play Sound
        public void PlayFootSteps()
        {
            AudioManager.PlayAudio(_audioEvents.FootSteps);
        }

        public void StartJump()
        {
            _jumpEventInstance = AudioManager.CreateEventInstance(_audioEvents.Jump);
            _jumpEventInstance.start();
        }

        /// <summary>
        /// Call this only after StartJump. jumpCount is widened to float for FMOD, so 2 is sent as
        /// 2.0.
        /// </summary>
        public void ChangeJumpParameters(float jumpTime, int jumpCount)
        {
            _jumpEventInstance.setParameterByName(actionTimeParameter, jumpTime);
            _jumpEventInstance.setParameterByName(jumpCountParameter, jumpCount);
        }

        public void StopJump(STOP_MODE stopMode = STOP_MODE.ALLOWFADEOUT)
        {
            // Stop runs before release so that an ALLOWFADEOUT tail can still play out.
            _jumpEventInstance.stop(stopMode);
            _jumpEventInstance.release();
        }

        public void PlayLand()
        {
            AudioManager.PlayAudio(_audioEvents.Land , transform.position);
        }

        public void StarFall()
        {
            _fallEventInstance = AudioManager.CreateEventInstance(_audioEvents.Fall);
            _fallEventInstance.start();
        }

        public void StopFall(STOP_MODE stopMode = STOP_MODE.ALLOWFADEOUT)
        {
            _fallEventInstance.stop(stopMode);
            _fallEventInstance.release();
        }

        public void PlayLoadWeapon()
        {
            AudioManager.PlayAudio(_audioEvents.LoadWeapon , transform.position);
        }

        public void PlayShieldImpact()
        {
            AudioManager.PlayAudio(_audioEvents.ShieldImpact , transform.position);
        }

        public void PlayBreakShield()
        {
            AudioManager.PlayAudio(_audioEvents.BreakShield , transform.position);
        }

        public void PlayMissilesLaunch()
        {
            AudioManager.PlayAudio(_audioEvents.MissilesLaunch , transform.position);
        }

        /// <summary>
        /// comboCount is sent as the value of the parameter named by meleeParameter.
        /// </summary>
        public void PlayAttackMelee(float comboCount)
        {
            AudioManager.PlayAudio(_audioEvents.AttackMelee,meleeParameter,comboCount);
        }

        public void PlayDash()
        {
            AudioManager.PlayAudio(_audioEvents.Dash);
        }

        public void PlayDeath()
        {
            AudioManager.PlayAudio(_audioEvents.Death);
        }

        public void PlayDamage()
        {
            AudioManager.PlayAudio(_audioEvents.Damage);
        }
        #endregion

        #region SFX 
        public void StartTurnAround()
        {
            _turnAroundEventInstance = AudioManager.CreateEventInstance(_audioEvents.TurnAround);
            _turnAroundEventInstance.start();
        }

        public void StartBrake()
        {
            _brakeEventInstance = AudioManager.CreateEventInstance(_audioEvents.Brake);
            _brakeEventInstance.start();
        }

        public void ChangeTurnAroundParameters(float turnAroundTime)
        {
            // Clamp01 limits the value to 0..1, so 1.7 becomes 1 and -0.3 becomes 0.
            turnAroundTime = Mathf.Abs(Mathf.Clamp01(turnAroundTime));
            _turnAroundEventInstance.setParameterByName(actionTimeParameter , turnAroundTime);
        }

        public void StopTurnAround(STOP_MODE stopMode = STOP_MODE.ALLOWFADEOUT)
        {
            _turnAroundEventInstance.stop(stopMode);
            _turnAroundEventInstance.release();
        }

        public void StopBrake(STOP_MODE stopMode = STOP_MODE.ALLOWFADEOUT)
        {
            _brakeEventInstance.stop(stopMode);
            _brakeEventInstance.release();
        }

        public void StartWallSlide()
        {
            _wallSlideEventInstance = AudioManager.CreateEventInstance(_audioEvents.WallSlide);
            _wallSlideEventInstance.start();
        }

        public void StopWallSlide(STOP_MODE stopMode = STOP_MODE.ALLOWFADEOUT)
        {
            _wallSlideEventInstance.stop(stopMode);
            _wallSlideEventInstance.release();
        }

        public void PlayGunShot()
        {
            // Fired once with no position, unlike the shield and missile sounds.
            AudioManager.PlayAudio(_audioEvents.Gun);
        }
        #endregion
    }
}
