/*
 * Registers a virtual camera with CameraManager for its lifetime and raises or lowers its priority
 * on request. With overrideBlendTime, raising swaps the brain's default blend time for blendTime
 * and lowering restores the saved value, so the two calls have to be paired.
 */
using Cinemachine;
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class VirtualCameraHandler : MonoBehaviour
    {
        [SerializeField] private CinemachineVirtualCamera virtualCamera;
        [SerializeField] private bool overrideBlendTime;
        [SerializeField] private float blendTime;

        private float _originalBlendTime;

        public void SetPriorityTop()
        {
            if (overrideBlendTime)
            {
                var brain = CameraManager.Instance.Brain;

                // The value is saved on every call. For example, with a 2 s default and a
                // blendTime of 0.5, two raises in a row save 0.5, so the lowering restores 0.5.
                _originalBlendTime = brain.m_DefaultBlend.m_Time;
                brain.m_DefaultBlend.m_Time = blendTime;
            }

            CameraManager.Instance.SetPriorityTop(virtualCamera);
        }

        public void SetPriorityBottom()
        {
            // The blend time is restored before the priority drop.
            if (overrideBlendTime) CameraManager.Instance.Brain.m_DefaultBlend.m_Time = _originalBlendTime;
            CameraManager.Instance.SetPriorityBottom(virtualCamera);
        }

        private void Start() => CameraManager.Instance.RegisterVirtualCamera(virtualCamera);
        private void OnDestroy() => CameraManager.Instance.UnregisterVirtualCamera(virtualCamera);
    }
}
