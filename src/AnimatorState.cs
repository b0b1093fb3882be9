/*
 * Names an animator state with the length of its clip, as a serializable value whose identity is
 * the hash of its name.
 */
using System;
using UnityEngine;

namespace Melretec
{
    /// <summary>
    /// An animator state by name, with the length of its clip, for cross-fading and waiting.
    /// </summary>
    [Serializable]
    public struct AnimatorState : IEquatable<AnimatorState>
    {
        [SerializeField] private string name;
        [Tooltip("Length of the state's clip in seconds.")]
        [SerializeField] private float length;

        public AnimatorState(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public static AnimatorState None => default;

        /// <summary>
        /// Hashed again on each read, not cached.
        /// </summary>
        public int NameHash => Animator.StringToHash(name);
        public float Length => length;

        public static explicit operator int(AnimatorState state) => state.NameHash;
        /// <summary>
        /// Only name hashes are compared, so length plays no part: new AnimatorState("Show", 0.25f)
        /// equals new AnimatorState("Show", 1f).
        /// </summary>
        public static bool operator ==(AnimatorState a, AnimatorState b) => a.NameHash == b.NameHash;
        public static bool operator !=(AnimatorState a, AnimatorState b) => !(a == b);

        public bool Equals(AnimatorState other) => this == other;
        public override bool Equals(object obj) => obj is AnimatorState other && Equals(other);
        /// <summary>
        /// Kept consistent with ==, since equal values share a NameHash.
        /// </summary>
        public override int GetHashCode() => NameHash;
        public override string ToString() => name;
    }
}
