/*
 * When its DroppedItem is acquired, plays the pickup animation state and then deactivates its
 * GameObject after that state's length.
 */
using System.Collections;
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class DroppedItemVisual : MonoBehaviour
    {
        [SerializeField] private DroppedItem droppedItem;
        [SerializeField] private Animator animator;
        [SerializeField] private AnimatorState pickupState;

        private CoroutineHandler _disableAfterPickup;

        private void Awake() => _disableAfterPickup = new CoroutineHandler(this);
        private void OnEnable() => droppedItem.OnAcquire += OnItemAcquired;
        /// <summary>
        /// Subscriptions follow enable and disable, so a disabled visual misses acquisitions.
        /// </summary>
        private void OnDisable() => droppedItem.OnAcquire -= OnItemAcquired;

        private void OnItemAcquired()
        {
            animator.CrossFade((int)pickupState, 0f);
            // The coroutine runs through a handler bound to this component.
            _disableAfterPickup.Play(DisableGameObject());
        }

        private IEnumerator DisableGameObject()
        {
            // WaitForSeconds uses scaled time, so a time scale of 0 delays the deactivation.
            yield return new WaitForSeconds(pickupState.Length);
            gameObject.SetActive(false);
        }
    }
}
