using System;
using UnityEngine;

namespace Melretec
{
    /// <summary>
    /// An animator state with its weight in a random pick.
    /// </summary>
    [Serializable]
    public struct AnimationChance
    {
        [SerializeField] private AnimatorState animation;
        [Tooltip("The weight of this animation against the others of its list.")]
        [SerializeField, Min(0)] private float chance;

        public AnimatorState Animation => animation;
        public float Chance => chance;
    }
}
