using System;
using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Limits of a random value, set in the inspector.
    /// </summary>
    [Serializable]
    public struct FloatRange
    {
        [SerializeField] private float min;
        [SerializeField] private float max;

        public FloatRange(float min, float max)
        {
            this.min = min;
            this.max = max;
        }

        /// <summary>
        /// A fresh random value between the limits on each read.
        /// </summary>
        public float Random => UnityEngine.Random.Range(min, max);
    }
}
