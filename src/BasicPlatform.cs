/*
 * Lets an entity drop through a one-way platform by ignoring collisions between the platform's
 * collider and the entity's for a set time, then restoring them. Each FallThrough call starts its
 * own coroutine.
 */
using System.Collections;
using UnityEngine;

namespace Melretec.EKP {

    [RequireComponent(typeof(Collider2D))]
    [RequireComponent(typeof(PlatformEffector2D))]
    public sealed class BasicPlatform : MonoBehaviour, IPlatform {
        [SerializeField] private bool canFallThrough = true;
        [SerializeField] private float disableTime = 1f;
        private Collider2D _collider;

        private void Awake() {
            _collider = GetComponent<Collider2D>();
        }

        /// <summary>
        /// A one-argument call binds here rather than to the overload below, so it uses the
        /// serialized disableTime.
        /// </summary>
        public void FallThrough(Collider2D entity) {
            StartCoroutine(DisableStairTop(entity, disableTime));
        }

        public void FallThrough(Collider2D entity, float disableTime = 1f) {
            StartCoroutine(DisableStairTop(entity, disableTime));
        }

        private IEnumerator DisableStairTop(Collider2D other, float timer) {
            Physics2D.IgnoreCollision(_collider, other, true);
            // Realtime wait, so the delay runs on unscaled time and still ends while timeScale is
            // zero.
            yield return new WaitForSecondsRealtime(timer);
            Physics2D.IgnoreCollision(_collider, other, false);
        }

        public GameObject GetGameObject() {
            return gameObject;
        }

        /// <summary>
        /// FallThrough does not read this flag; callers check it.
        /// </summary>
        public bool CanFallThrough() {
            return canFallThrough;
        }
    }
}
