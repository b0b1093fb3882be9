using UnityEngine;
using System.Collections.Generic;
namespace Melretec.EKP
{
    /// <summary>
    /// Class that controlls the player points of interactions.
    /// </summary>
    public sealed class IanInteractionHandler : MonoBehaviour 
    {
        /// <summary>
        /// The main controller of the player.
        /// </summary>
        [SerializeField] private IanController controller;
        /// <summary>
        /// The player input.
        /// </summary>
        [SerializeField] private IanInput input;
        /// <summary>
        /// The settings of the player.
        /// </summary>
        [SerializeField] private IanSettings settings;
        /// <summary>
        /// The later interactable stored in the interaction handler from previous ticks.
        /// </summary>
        private IInteractable _lastInteractable;
        /// <summary>
        /// The last door interactable found by the player.
        /// </summary>
        private Door _interactableDoor;
        /// <summary>
        /// An hard reference to the colliders that the player is currently interacting with.
        /// </summary>
        private Collider2D[] _collisions;

        private void Update()
        {
            // Consuming the up press first stops a single press from entering doors repeatedly
            // across frames.
            if(input.InteractingDoor && _interactableDoor != null)
            {
                input.InteractedWithDoor();
                _interactableDoor.EnterDoor();
                _interactableDoor = null;
            }
            var interactable = FindClosestInteractable();
            // Hints are swapped only when the closest interactable changes, so each one is shown
            // or hidden once.
            if(interactable != _lastInteractable)
            {
                _lastInteractable?.HideHint();

                _lastInteractable = interactable;

                interactable?.ShowHint();
            }
            if(interactable == null) return;
            if (input.Interacting)
            {
                interactable.Interact();
                // Interacting is cleared after use, so a held button triggers only once per press
                // event.
                input.Interacted();
            }
        }

        private IInteractable FindClosestInteractable()
        {
            IInteractable returnInteractable = null;
            float distance = float.MaxValue;
            // Allocates a fresh 50-slot buffer on every call; any overlaps beyond 50 are dropped.
            _collisions = new Collider2D[50];
            List<IInteractable> totalInteractables = new List<IInteractable>();
            Physics2D.OverlapCircleNonAlloc(controller.Center, settings.InteractionRadius, _collisions);
            foreach(var collision in _collisions)
            {
                if(collision == null) continue;
                if(collision.TryGetComponent<IInteractable>(out var interactable)) totalInteractables.Add(interactable);
            }
            foreach(var interactable in totalInteractables)
            {
                float distanceBetween = Vector2.Distance(controller.Center, interactable.Transform.position);
                // Equal distances replace the earlier pick, so the last candidate at a tied
                // distance wins.
                if(distanceBetween > distance) continue;
                distance = distanceBetween;
                returnInteractable = interactable;
            }
            return returnInteractable;
        }

        /// <summary>
        /// Only one door is tracked; with overlapping doors, the last one reported wins.
        /// </summary>
        private void OnTriggerStay2D(Collider2D other)
        {
            if(other.TryGetComponent<Door>(out var door))
                _interactableDoor = door;
        }
        private void OnTriggerExit2D(Collider2D other)
        {
            // Leaving any door clears the reference, even if another door is still overlapping.
            if(other.TryGetComponent<Door>(out var door))
                _interactableDoor = null;
        }
    }
}
