/*
 * Points a follow camera at the player. It also switches animator-driven camera states and moves
 * the animator between scaled and unscaled time.
 */
using Cinemachine;
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class PlayerCameraHandler : MonoBehaviour
    {
        [SerializeField] private CinemachineVirtualCamera followCamera;
        [SerializeField] private Transform playerTarget;
        [SerializeField] private Animator animator;

        private void Start()
        {
            // Without an assigned target, Ian is preferred and the mecha's Origin is the fallback.
            // If neither exists, Follow is set to null.
            if (!playerTarget)
            {
                if (IanController.Instance) playerTarget = IanController.Instance.transform;
                else if (MechaController.Instance) playerTarget = MechaController.Instance.Origin.transform;
            }

            if (followCamera) followCamera.Follow = playerTarget;
        }

        public void SetState(int state)
        {
            if (!animator) return; 
            // The int overload of CrossFade takes a state name hash, and a duration of 0 switches
            // at once.
            animator.CrossFade(state, 0f);
        }

        public void IgnoreTimeScale(bool ignore)
        {
            if (!animator) return;
            // UnscaledTime keeps the camera animation running while the time scale is 0.
            animator.updateMode = ignore ? AnimatorUpdateMode.UnscaledTime : AnimatorUpdateMode.Normal;
        }
    }
}
