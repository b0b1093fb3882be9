// Stand-in for Cinemachine 2.x: virtual cameras with Priority, Follow and LookAt; the brain, on the
// Unity camera, takes the live virtual camera (highest Priority among the enabled, active ones; ties to
// the most recently enabled) and moves its own transform to it, blending over m_DefaultBlend.m_Time;
// impulse sources count the impulses they generate. Nothing is drawn or shaken.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public interface ICinemachineCamera
    {
        string Name { get; }
        int Priority { get; set; }
        Transform Follow { get; set; }
        Transform LookAt { get; set; }
        GameObject VirtualCameraGameObject { get; }
    }

    public class CinemachineVirtualCamera : MonoBehaviour, ICinemachineCamera
    {
        private static readonly List<CinemachineVirtualCamera> Enabled = new List<CinemachineVirtualCamera>();
        private static int _sequence;

        public int m_Priority = 10;
        public Transform m_LookAt;
        public Transform m_Follow;
        private int _activation;

        static CinemachineVirtualCamera() => Stubs.Engine.OnReset += () => { Enabled.Clear(); _sequence = 0; };

        public string Name => name;
        public int Priority { get => m_Priority; set => m_Priority = value; }
        public Transform Follow { get => m_Follow; set => m_Follow = value; }
        public Transform LookAt { get => m_LookAt; set => m_LookAt = value; }
        public GameObject VirtualCameraGameObject => gameObject;

        /// <summary>The live camera: highest Priority, ties to the most recently enabled.</summary>
        internal static CinemachineVirtualCamera Current()
        {
            CinemachineVirtualCamera best = null;
            foreach (var c in Enabled)
                if (c && c.isActiveAndEnabled && (best is null || c.m_Priority > best.m_Priority ||
                                                  c.m_Priority == best.m_Priority && c._activation > best._activation))
                    best = c;
            return best;
        }

        /// <summary>Keeps the Follow target framed: the camera's x and y on the target's, its z kept.</summary>
        internal static void UpdateAll()
        {
            foreach (var c in Enabled.ToArray())
            {
                if (!c || !c.m_Follow) continue;
                var p = c.m_Follow.position;
                c.transform.position = new Vector3(p.x, p.y, c.transform.position.z);
            }
        }

        private void OnEnable()
        {
            _activation = ++_sequence;
            if (!Enabled.Contains(this)) Enabled.Add(this);
        }

        private void OnDisable() => Enabled.Remove(this);
    }

    [Serializable]
    public struct CinemachineBlendDefinition
    {
        public enum Style { Cut, EaseInOut, EaseIn, EaseOut, HardIn, HardOut, Linear }

        public Style m_Style;
        public float m_Time;

        public CinemachineBlendDefinition(Style style, float time)
        {
            m_Style = style;
            m_Time = time;
        }

        public float BlendTime => m_Style == Style.Cut ? 0f : m_Time;
    }

    public class CinemachineBrain : MonoBehaviour
    {
        public bool m_IgnoreTimeScale;
        public CinemachineBlendDefinition m_DefaultBlend = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.EaseInOut, 2f);

        private CinemachineVirtualCamera _live;
        private Vector3 _blendFrom;
        private float _blendTime, _blendDuration;

        public ICinemachineCamera ActiveVirtualCamera => CinemachineVirtualCamera.Current();

        private void LateUpdate()
        {
            CinemachineVirtualCamera.UpdateAll();
            var live = CinemachineVirtualCamera.Current();
            if (!live) { _live = null; return; }
            if (live != _live)
            {
                // The first camera cuts in; a change of live camera blends from where the brain is.
                _blendFrom = transform.position;
                _blendTime = 0f;
                _blendDuration = _live ? m_DefaultBlend.BlendTime : 0f;
                _live = live;
            }
            _blendTime += m_IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            float t = _blendDuration > 0f ? Mathf.Clamp01(_blendTime / _blendDuration) : 1f;
            if (m_DefaultBlend.m_Style != CinemachineBlendDefinition.Style.Linear) t = t * t * (3f - 2f * t);
            transform.position = Vector3.Lerp(_blendFrom, live.transform.position, t);
        }
    }

    public class CinemachineImpulseSource : MonoBehaviour
    {
        public Vector3 m_DefaultVelocity = Vector3.down;

        /// <summary>How many impulses this source has generated.</summary>
        public int ImpulseCount { get; private set; }

        public void GenerateImpulse() => GenerateImpulse(m_DefaultVelocity);
        public void GenerateImpulse(float force) => GenerateImpulse(m_DefaultVelocity * force);
        public void GenerateImpulse(Vector3 velocity) => ImpulseCount++;
    }
}
