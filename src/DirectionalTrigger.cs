/*
 * Trigger zone that checks which way an ITriggerInteractor is heading, both when it enters and on
 * every physics step while it stays. If the heading matches directionToActivate, an interactor
 * that also implements ISlopeTopInteractor drops targetPlatform's layer from its ground mask, and
 * the platform lets it fall through. Either way, onConditionMet then fires. Any other heading
 * restores the interactor's full ground mask and fires onConditionNotMet.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Melretec.EKP
{
    public sealed class DirectionalTrigger : MonoBehaviour
    {
        [SerializeField] private bool ShowDebug;
        [SerializeField] private Color _debugColor;
        
        [Space(20)]
        [SerializeField] private GameObject targetPlatform;
        [SerializeField] private Vector2 directionToActivate;
        [SerializeField] private UnityEvent onConditionMet;
        [SerializeField] private UnityEvent onConditionNotMet;

        private Collider2D _collider;

        /// <summary>
        /// Caches the Collider2D in the editor so OnDrawGizmos has bounds to draw.
        /// </summary>
        private void OnValidate()
        {
            if (_collider != null)
                return;

            _collider = GetComponent<Collider2D>();
        }

        /// <summary>
        /// Repeats the OnTriggerEnter2D logic each physics step, so turning while inside the zone
        /// switches between the two branches.
        /// </summary>
        private void OnTriggerStay2D(Collider2D other)
        {            
            if (!other.TryGetComponent<ITriggerInteractor>(out ITriggerInteractor triggerInteractor))
                return;

            if (CheckDirection(triggerInteractor.GetDirection()))
            {
                if (other.TryGetComponent<ISlopeTopInteractor>(out ISlopeTopInteractor slopeTopInteractor))
                {
                    // The mask change comes before FallThrough, and both happen only for
                    // interactors that also implement ISlopeTopInteractor; the events fire for any
                    // ITriggerInteractor.
                    slopeTopInteractor.RemoveLayerFromGroundMask(targetPlatform.layer);

                    if (targetPlatform.TryGetComponent<BasicPlatform>(out BasicPlatform platform))
                        platform.FallThrough(other);
                }
                
                onConditionMet?.Invoke();
            }
            else
            {
                // Any other heading gives the interactor its whole ground mask back, so the
                // platform holds it again.
                if (other.TryGetComponent<ISlopeTopInteractor>(out ISlopeTopInteractor slopeTopInteractor))
                    slopeTopInteractor.ResetGroundMask();

                onConditionNotMet?.Invoke();
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!other.TryGetComponent<ITriggerInteractor>(out ITriggerInteractor triggerInteractor))
                return;

            if (CheckDirection(triggerInteractor.GetDirection()))
            {
                if (other.TryGetComponent<ISlopeTopInteractor>(out ISlopeTopInteractor slopeTopInteractor))
                {
                    slopeTopInteractor.RemoveLayerFromGroundMask(targetPlatform.layer);

                    if (targetPlatform.TryGetComponent<BasicPlatform>(out BasicPlatform platform))
                        platform.FallThrough(other);
                }

                onConditionMet?.Invoke();
            }
            else
            {
                if (other.TryGetComponent<ISlopeTopInteractor>(out ISlopeTopInteractor slopeTopInteractor))
                    slopeTopInteractor.ResetGroundMask();

                onConditionNotMet?.Invoke();
            }
        }

        /// <summary>
        /// Each axis matches when both components are above 0.2, both are below -0.2, or both are
        /// exactly 0, and both axes must match. Example: with directionToActivate (0, -1), a
        /// heading of (0, -0.5) matches, but (0.1, -0.5) fails because x is 0 and 0.1 is not.
        /// </summary>
        private bool CheckDirection(Vector2 interactorDirection)
        {
            bool validX = false, validY = false;

            float tolerance = .2f;
            float x = directionToActivate.x;
            float y = directionToActivate.y;

            float xD = interactorDirection.x;
            float yD = interactorDirection.y;

            if (x > tolerance && xD > tolerance)
                validX = true;

            if (x == 0 && xD == 0)
                validX = true;

            if (x < -tolerance && xD < -tolerance)
                validX = true;

            if (y > tolerance && yD > tolerance)
                validY = true;

            if (y == 0 && yD == 0)
                validY = true;

            if (y < -tolerance && yD < -tolerance)
                validY = true;

            if (validX && validY)
                return true;

            return false;
        }

        /// <summary>
        /// Draws the collider's bounds in the debug color, using the collider cached by OnValidate.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (!ShowDebug)
                return;

            Gizmos.color = _debugColor;
            Gizmos.DrawCube(_collider.bounds.center, _collider.bounds.size);
        }
    }
}
