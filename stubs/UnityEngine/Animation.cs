// Stand-in for Unity's Animator: one current state a layer, set by Play or CrossFade, timed against
// the length of the controller's clip whose name hashes to it (1 s when none); parameters stored.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public class AnimationClip : Object
    {
        [field: SerializeField] public float length { get; set; } = 1f;
        public bool isLooping { get; set; }
        public static AnimationClip Create(string name, float length) => new AnimationClip { name = name, length = length };
    }

    public class RuntimeAnimatorController : Object
    {
        [field: SerializeField] public AnimationClip[] animationClips { get; set; } = Array.Empty<AnimationClip>();
    }

    /// <summary>A controller whose clips stand in for another's: here only its own clip list.</summary>
    public class AnimatorOverrideController : RuntimeAnimatorController { }

    public struct AnimatorStateInfo
    {
        public int shortNameHash { get; internal set; }
        /// <summary>
        /// Equals the short name hash in this stub; in Unity the full path hash covers the layer
        /// name and state path.
        /// </summary>
        public int fullPathHash => shortNameHash;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool IsName(string name) => Animator.StringToHash(name) == shortNameHash;
    }

    public class Animator : Behaviour
    {
        private sealed class Layer
        {
            public int State;
            public float Start;
            public float Weight = 1f;
        }

        private readonly Dictionary<int, Layer> _layers = new Dictionary<int, Layer>();
        private readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();
        private AnimatorUpdateMode _updateMode;

        [field: SerializeField] public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;

        public AnimatorUpdateMode updateMode
        {
            get => _updateMode;
            set
            {
                // Keeps each layer's elapsed time across the change of clock.
                var elapsed = _layers.ToDictionary(l => l.Key, l => Now - l.Value.Start);
                _updateMode = value;
                foreach (var l in _layers) l.Value.Start = Now - elapsed[l.Key];
            }
        }

        private float Now => _updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time;

        public static int StringToHash(string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name) hash = (hash ^ c) * 16777619;
                return (int)hash;
            }
        }

        private Layer GetLayer(int layer) => _layers.TryGetValue(layer, out var l) ? l : _layers[layer] = new Layer();

        /// <summary>
        /// A layer of -1 becomes layer 0 here, whereas Unity plays the first state with that hash
        /// in any layer. A normalizedTime of 0.5 on a 2 s clip moves the start 1 s back.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            var l = GetLayer(Math.Max(layer, 0));
            l.State = stateNameHash;
            float t = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            l.Start = Now - t * ClipLength(stateNameHash);
        }
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) =>
            Play(StringToHash(stateName), layer, normalizedTime);
        /// <summary>
        /// Switches at once through Play; unlike Unity, nothing blends over the transition
        /// duration, which is ignored.
        /// </summary>
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) =>
            Play(stateHashName, layer, normalizedTimeOffset);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) =>
            Play(StringToHash(stateName), layer, normalizedTimeOffset);
        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1) => Play(stateHashName, layer);

        /// <summary>Advances the animator by deltaTime seconds by hand.</summary>
        public void Update(float deltaTime)
        {
            foreach (var l in _layers.Values) l.Start -= deltaTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var l = GetLayer(layerIndex);
            float length = ClipLength(l.State);
            return new AnimatorStateInfo
            {
                shortNameHash = l.State,
                length = length,
                normalizedTime = (Now - l.Start) * speed / length,
            };
        }

        private float ClipLength(int hash)
        {
            var clip = runtimeAnimatorController?.animationClips?.FirstOrDefault(c => c && StringToHash(c.name) == hash);
            return clip && clip.length > 0 ? clip.length : 1f;
        }

        public void SetLayerWeight(int layerIndex, float weight) => GetLayer(layerIndex).Weight = weight;
        public float GetLayerWeight(int layerIndex) => GetLayer(layerIndex).Weight;

        public void SetBool(int id, bool value) => _parameters[id] = value;
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public bool GetBool(int id) => _parameters.TryGetValue(id, out var v) && v is true;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public void SetFloat(int id, float value) => _parameters[id] = value;
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public float GetFloat(int id) => _parameters.TryGetValue(id, out var v) && v is float f ? f : 0f;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public void SetInteger(int id, int value) => _parameters[id] = value;
        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public int GetInteger(int id) => _parameters.TryGetValue(id, out var v) && v is int i ? i : 0;
        /// <summary>
        /// Stays set until ResetTrigger in this stub; in Unity a transition that uses the trigger
        /// consumes it.
        /// </summary>
        public void SetTrigger(int id) => _parameters[id] = true;
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => _parameters.Remove(id);
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
    }
}
