using FMODUnity;
using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Sets FMOD global parameters by name.
    /// </summary>
    public static class AudioParameters
    {
        public static void SetGlobalParameter(string parameterName, float value) =>
            RuntimeManager.StudioSystem.setParameterByName(parameterName, value);

        /// <summary>
        /// Sets the parameter to value, clamped between minValue and maxValue.
        /// </summary>
        public static void SetGlobalParameterClamped(string parameterName, float value, float maxValue, float minValue = 0f) =>
            SetGlobalParameter(parameterName, Mathf.Clamp(value, minValue, maxValue));
    }
}
