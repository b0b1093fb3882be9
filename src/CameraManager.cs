/*
 * Keeps registered Cinemachine virtual cameras in a linked list ordered from highest to lowest
 * priority and rewrites their Priority values so list order decides which camera the
 * CinemachineBrain on this object shows. Registering inserts a camera by its current priority. The
 * Top, Bottom, Up and Down methods reorder the list, and after each change priorities are
 * renumbered from Count - 1 down to 0. Awake caches the brain and sets the static Instance through
 * Singleton.Make.
 */
using UnityEngine;
using Cinemachine;
using System.Collections.Generic;

namespace Melretec.EKP
{
    [RequireComponent(typeof(CinemachineBrain))]
    public sealed class CameraManager : MonoBehaviour
    {
        private static CameraManager _instance;

        [SerializeField] private Camera mainCamera;
        
        /// <summary>
        /// The head is the highest priority. Unregistering only removes the entry without
        /// renumbering, so gaps can remain until the next reorder.
        /// </summary>
        private readonly LinkedList<CinemachineVirtualCamera> _virtualCameras = new LinkedList<CinemachineVirtualCamera>();

        public static CameraManager Instance => _instance;
        public Camera Camera => mainCamera;
        public CinemachineBrain Brain { get; private set; }

        private void Awake()
        {
            if (!Brain)
            {
                Brain = GetComponent<CinemachineBrain>();
            }

            Singleton.Make(ref _instance, this);
        }

        public void IgnoreTimeScale(bool ignore)
        {
            Brain.m_IgnoreTimeScale = ignore;
        }

        #region Virtual Cameras

        public void RegisterVirtualCamera(CinemachineVirtualCamera virtualCamera)
        {
            if (!virtualCamera)
            {
                return;
            }

            // The first camera goes in without renumbering and keeps the priority it already had.
            if (_virtualCameras.Count == 0)
            {
                _virtualCameras.AddFirst(virtualCamera);
                return;
            }
            else
            {
                // Already contais this camera.
                if (_virtualCameras.Contains(virtualCamera))
                {
                    return;
                }

                var node = _virtualCameras.First;
                
                // Walk past every camera whose priority is greater than or equal to the new one,
                // so ties go after existing cameras. Example: with priorities 2,1,0, a new camera
                // at 1 stops at the 0 node, giving 2,1,new,0, which RedistributePriorities turns
                // into 3,2,1,0.
                while (node != null && node.Value.Priority >= virtualCamera.Priority)
                {
                    node = node.Next;
                }

                if (node == null)
                {
                    _virtualCameras.AddLast(virtualCamera);
                }
                else
                {
                    _virtualCameras.AddBefore(node, virtualCamera);
                }
            }

            RedistributePriorities();
        }

        /// <summary>
        /// Numbers cameras from Count - 1 at the head down to 0 at the tail, so four cameras get
        /// 3,2,1,0. Priorities stay unique and match list order.
        /// </summary>
        private void RedistributePriorities()
        {
            var priority = _virtualCameras.Count - 1;

            foreach (var vcam in _virtualCameras)
            {
                vcam.Priority = priority--;
            }
        }

        public void UnregisterVirtualCamera(CinemachineVirtualCamera virtualCamera)
        {
            _virtualCameras.Remove(virtualCamera);
        }

        public void SetPriorityTop(CinemachineVirtualCamera virtualCamera)
        {
            var node = _virtualCameras.Find(virtualCamera);

            if (node == null)
            {
                return;
            }

            _virtualCameras.Remove(node);
            _virtualCameras.AddFirst(virtualCamera);
            RedistributePriorities();
        }

        public void SetPriorityBottom(CinemachineVirtualCamera virtualCamera)
        {
            var node = _virtualCameras.Find(virtualCamera);

            if (node == null)
            {
                return;
            }

            _virtualCameras.Remove(node);
            _virtualCameras.AddLast(virtualCamera);
            RedistributePriorities();
        }

        public void MovePriorityUp(CinemachineVirtualCamera virtualCamera)
        {
            var node = _virtualCameras.Find(virtualCamera);

            if (node == null)
            {
                return;
            }

            var previous = node.Previous;

            if (previous == null)
            {
                // The actual camera is already the first one.
                return;
            }

            _virtualCameras.Remove(node);
            // Reinserting before the former predecessor swaps the two cameras. A camera that is
            // not registered, or is already first, is left unchanged.
            _virtualCameras.AddBefore(previous, virtualCamera);
            RedistributePriorities();
        }

        public void MovePriorityDown(CinemachineVirtualCamera virtualCamera)
        {
            var node = _virtualCameras.Find(virtualCamera);

            if (node == null)
            {
                return;
            }

            var next = node.Next;

            if (next == null)
            {
                // The actual camera is already the last one.
                return;
            }

            _virtualCameras.Remove(node);
            // Reinserting after the former successor swaps the two cameras, which mirrors
            // MovePriorityUp.
            _virtualCameras.AddAfter(next, virtualCamera);
            RedistributePriorities();
        }

        private void OnDisable()
        {
            // Registrations are dropped on disable, so cameras must register again after the
            // manager is re-enabled.
            _virtualCameras.Clear();
        }

        #endregion // Virtual Cameras
    }
}
