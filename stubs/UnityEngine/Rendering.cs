// Stand-in for Unity's effect renderers (ParticleSystem, ParticleSystemRenderer, LineRenderer,
// MaterialPropertyBlock), UnityEngine.Rendering.SortingGroup and the debug GUILayout: property holders
// that the game reads back; nothing draws. A particle system plays for its duration plus its particles'
// lifetime (scaled time; for ever when looping), from Play or, with playOnAwake, from being enabled.
using System;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }

    public sealed class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constantMin, constantMax;

            public MinMaxCurve(float constant)
            {
                mode = ParticleSystemCurveMode.Constant;
                constantMin = constantMax = constant;
            }

            public MinMaxCurve(float min, float max)
            {
                mode = ParticleSystemCurveMode.TwoConstants;
                constantMin = min;
                constantMax = max;
            }

            public float constant { get => constantMax; set => constantMin = constantMax = value; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        /// <summary>A view onto the system's main settings: its setters write to the system, as Unity's does.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) { _system = system; }

            public float duration { get => _system.m_Duration; set => _system.m_Duration = value; }
            public bool loop { get => _system.m_Looping; set => _system.m_Looping = value; }
            public bool playOnAwake { get => _system.m_PlayOnAwake; set => _system.m_PlayOnAwake = value; }
            public MinMaxCurve startLifetime { get => _system.m_StartLifetime; set => _system.m_StartLifetime = value; }
            public MinMaxCurve startRotation { get => _system.m_StartRotation; set => _system.m_StartRotation = value; }
        }

        [SerializeField] private float m_Duration = 5f;
        [SerializeField] private bool m_Looping = true;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private MinMaxCurve m_StartLifetime = 5f;
        [SerializeField] private MinMaxCurve m_StartRotation = 0f;
        private bool _playing;
        private float _playedAt;

        public MainModule main => new MainModule(this);

        public bool isPlaying => _playing && gameObject.activeInHierarchy &&
                                 (m_Looping || Time.time - _playedAt < m_Duration + m_StartLifetime.constantMax);

        public void Play(bool withChildren = true)
        {
            foreach (var system in Systems(withChildren))
            {
                if (system.isPlaying || !system.gameObject.activeInHierarchy) continue;
                system._playing = true;
                system._playedAt = Time.time;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (var system in Systems(withChildren)) system._playing = false;
        }

        /// <summary>Removes the particles alive; with nothing drawn, no state changes.</summary>
        public void Clear() { }

        private ParticleSystem[] Systems(bool withChildren) =>
            withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        private void OnEnable()
        {
            if (m_PlayOnAwake) Play(false);
        }

        private void OnDisable() => _playing = false;
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        [field: SerializeField] public Vector3 flip { get; set; }
    }

    public sealed class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = Array.Empty<Vector3>();
        [field: SerializeField] public float widthMultiplier { get; set; } = 1f;

        public int positionCount
        {
            get => m_Positions.Length;
            set => Array.Resize(ref m_Positions, Mathf.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];
    }

    /// <summary>Per-renderer material overrides; the game only keeps one.</summary>
    public sealed class MaterialPropertyBlock { }

    /// <summary>Immediate-mode debug GUI (OnGUI): the host sends no OnGUI and nothing draws.</summary>
    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void Box(string text) { }
    }
}

namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        [field: SerializeField] public int sortingLayerID { get; set; }
        [field: SerializeField] public int sortingOrder { get; set; }
    }
}
