/*
 * Door that sends the player to a target door, found by its Letter key. It goes through the parent
 * DoorManager within the same scene, or through SceneManager for another scene. ExitOnly doors
 * can't be entered and serve only as arrival points; ExitDoor places Ian and the mecha, whichever
 * exist, at this door. Doors with canBeClosed can be locked and unlocked with CloseDoor and
 * OpenDoor.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class Door : MonoBehaviour
    {
        private enum TargetType
        {
            SameScene,
            DifferentScene,
            ExitOnly
        }

        [SerializeField] private TargetType targetType = TargetType.DifferentScene;
        [Tooltip("Set to true if the door can be closed and opened.")]
        [SerializeField] private bool canBeClosed;

        [SerializeField] private bool startClosed;
        [SerializeField] private GameScene targetGameScene;
        [SerializeField] private Letter targetDoorKey;
        [SerializeField] private Letter doorKey;
        [SerializeField] private TransitionSet transition;
        [SerializeField] private bool closed;

        private DoorManager _doorManager;

        public Letter Key => doorKey;

        private void Awake()
        {
            _doorManager = GetComponentInParent<DoorManager>();
        }

        private void Start()
        {
            // Overwrites the serialized value, so a door that can't be closed always starts open,
            // whatever startClosed says.
            closed = canBeClosed && startClosed;
        }

        public void EnterDoor()
        {
            if (targetType == TargetType.ExitOnly)
                return;

            // The closed state blocks entry only when canBeClosed is set.
            if (canBeClosed && closed)
                return;

            // Swapped in before the move starts, so the move uses this transition.
            if (transition)
                TransitionPlayer.Instance.ChangeTransition(transition);
            
            if (targetType == TargetType.SameScene)
            {
                // The DoorManager comes from a parent in Awake, so a same-scene door has to sit
                // under one.
                _doorManager.TransitionToDoor(targetDoorKey);
                return;
            }

            SceneManager.Instance.LoadGameScene(targetGameScene, targetDoorKey);
        }

        public void ExitDoor()
        {
            // Each controller is checked separately, so either one alone or both get moved to the
            // door's position.
            if (IanController.Instance && IanController.Instance.TryGetComponent<IDoorInteractor>(out IDoorInteractor ianDoorInteractor))
                ianDoorInteractor.ExitDoor(transform.position);

            if (MechaController.Instance && MechaController.Instance.TryGetComponent<IDoorInteractor>(out IDoorInteractor mechaDoorInteractor))
                mechaDoorInteractor.ExitDoor(transform.position);
        }

        public void OpenDoor()
        {
            closed = false;
        }

        public void CloseDoor()
        {
            closed = true;
        }

        private void OnValidate()
        {
            // Clears the destination in the editor, because an exit-only door returns early from
            // EnterDoor and never uses it.
            if (targetType == TargetType.ExitOnly)
            {
                targetGameScene = null;
                targetDoorKey = Letter.None;
            }
        }
    }
}
