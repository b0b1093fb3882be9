/*
 * Finds damage takers in an area and reports each one to an IAttackHandler once per activation. In
 * query mode FixedUpdate overlaps a box or circle against a layer mask every physics step. In
 * trigger mode the attached collider's enter and exit callbacks, filtered by tag, drive hits, with
 * optional repeated damage at an interval while targets stay inside. SetHandlerAndActivate must be
 * called before any hit is reported, and Deactivate clears both the handler and the list of
 * targets already hit.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class HitBox : MonoBehaviour
    {
        /// <summary>
        /// In trigger mode the attached collider is enabled only between SetHandlerAndActivate and
        /// Deactivate.
        /// </summary>
        [UnityEngine.SerializeField] private bool usedByTrigger;

        [UnityEngine.SerializeField] [Tag] private string tagToCompare;

        [UnityEngine.SerializeField] private bool applyDamageOverTime;

        [UnityEngine.SerializeField] private float damageInterval = 1f;

        [UnityEngine.SerializeField] private LayerMask targetLayerMask;
        [UnityEngine.SerializeField] private Shape shape;
        [UnityEngine.SerializeField] private Vector2 boxSize = Vector2.one;
        [UnityEngine.SerializeField] private float radius = 1f;

        [Header("Gizmos")]
        [UnityEngine.SerializeField] private bool showGizmos = true;

        [UnityEngine.SerializeField, Range(0f, 1f)]
        private float opacity = 0.3f;

        public Vector2 BoxSize => this.boxSize;
        public float Radius => this.radius;

        private State _state = State.Inactive;

        private IAttackHandler _attackHandler;

        /// <summary>
        /// The buffer holds 16 entries, so at most 16 colliders are considered per physics step.
        /// </summary>
        private readonly Collider2D[] _results = new Collider2D[16];

        /// <summary>
        /// Entries are keyed by the taker's Transform instance ID, so several colliders that belong
        /// to one taker count as a single hit.
        /// </summary>
        private readonly List<KeyValuePair<int, IDamageTaker>> _objectsHit = new();

        private CoroutineHandler _damageOverTimeCoroutine;

        private void Awake()
        {
            if (this.usedByTrigger)
            {
                Collider2D attachedCollider = GetComponent<Collider2D>();
                if (attachedCollider != null)
                {
                    attachedCollider.enabled = false;
                }
            }

            // The handler exists only if damage over time was enabled at Awake. The
            // null-conditional Stop in OnDisable covers the case where it was never created.
            if (this.applyDamageOverTime)
            {
                this._damageOverTimeCoroutine = new CoroutineHandler(this);
            }
        }

        public void SetHandlerAndActivate(IAttackHandler attackHandler)
        {
            this._attackHandler = attackHandler;
            this._state = State.Active;

            if (this.usedByTrigger)
            {
                Collider2D attachedCollider = GetComponent<Collider2D>();
                if (attachedCollider != null)
                {
                    attachedCollider.enabled = true;
                }
            }
        }

        public void Deactivate()
        {
            this._objectsHit.Clear();
            this._attackHandler = null;
            this._state = State.Inactive;

            if (this.usedByTrigger)
            {
                var attachedCollider = GetComponent<Collider2D>();
                if (attachedCollider != null)
                {
                    attachedCollider.enabled = false;
                }
            }
        }

        private void FixedUpdate()
        {
            if (this.usedByTrigger) return;
            if (this._state == State.Inactive) return;
            // A zero-sized box or circle skips the query entirely.
            if (this.shape == Shape.Box && this.boxSize.magnitude == 0f) return;
            if (this.shape == Shape.Circle && this.radius == 0f) return;

            Transform hitBoxTransform = transform;
            int count = this.shape == Shape.Box ?
                Physics2D.OverlapBoxNonAlloc(
                    hitBoxTransform.position,
                    this.boxSize,
                    hitBoxTransform.rotation.eulerAngles.z,
                    this._results,
                    this.targetLayerMask.value) :
                Physics2D.OverlapCircleNonAlloc(
                    hitBoxTransform.position,
                    this.radius,
                    this._results,
                    this.targetLayerMask.value);

            for (int i = 0; i < count; i++)
            {
                if (this._results[i].TryGetComponent<IDamageTaker>(out IDamageTaker damageTaker) &&
                    !this._objectsHit.Any(kvp => damageTaker.Transform.GetInstanceID() == kvp.Key))
                {
                    this._attackHandler.HandleAttack(damageTaker);
                    // A handler that deactivates the hit box clears the list and the handler, so
                    // returning here avoids using them afterwards.
                    if (this._state == State.Inactive) return; // The handler deactivated the hit box.
                    this._objectsHit.Add(
                        new KeyValuePair<int, IDamageTaker>(damageTaker.Transform.GetInstanceID(), damageTaker)
                    );
                }
            }

            // The state becomes Hit whenever anything overlapped this step, even if every collider
            // was already hit or had no IDamageTaker. The gizmo color reflects this.
            this._state = count > 0 ? State.Hit : State.Active;
        }

        private void OnDrawGizmos()
        {
            if (this.usedByTrigger) return;
            if (!this.showGizmos) return;
            Color color = this._state switch
            {
                State.Inactive => new Color(0f, 0f, 255f, opacity),
                State.Active => new Color(255f, 255f, 0f, opacity),
                State.Hit => new Color(255f, 0f, 0f, opacity),
                _ => new Color(0f, 0f, 255f, opacity)
            };
            Gizmos.color = color;
            Transform t = this.transform;
            // Shapes are drawn at the local origin with the transform's position and rotation and
            // unit scale, matching the query, which also ignores scale.
            Gizmos.matrix = Matrix4x4.TRS(t.position, t.rotation, Vector3.one);

            if (this.shape == Shape.Circle)
            {
                Gizmos.DrawSphere(Vector3.zero, this.radius);
            }
            else
            {
                Gizmos.DrawCube(Vector3.zero, this.boxSize);
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!this.usedByTrigger) return;
            if (this._state == State.Inactive) return;
            if (!other.CompareTag(this.tagToCompare)) return;
            if (!other.TryGetComponent<IDamageTaker>(out IDamageTaker damageTaker)) return;
            // The target is recorded before HandleAttack runs, so a repeat enter from the same
            // target is ignored until it exits.
            if (this._objectsHit.Any(kvp => kvp.Key == damageTaker.Transform.GetInstanceID())) return;

            this._objectsHit.Add(
                new KeyValuePair<int, IDamageTaker>(damageTaker.Transform.GetInstanceID(), damageTaker)
            );
            this._attackHandler.HandleAttack(damageTaker);

            // Only one damage loop runs at a time; later entrants are picked up because the loop
            // reads the shared list.
            if (this.applyDamageOverTime && !this._damageOverTimeCoroutine.IsActive)
            {
                this._damageOverTimeCoroutine.Play(ApplyDamageOverTime());
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (!this.usedByTrigger) return;
            if (other.TryGetComponent<IDamageTaker>(out IDamageTaker damageTaker))
            {
                // Removing the target on exit lets it be hit again on re-entry, and the damage
                // loop ends once the list is empty.
                this._objectsHit.RemoveAll(kvp => kvp.Key == damageTaker.Transform.GetInstanceID());
            }
        }

        private System.Collections.IEnumerator ApplyDamageOverTime()
        {
            // Each pass waits damageInterval and then hits every listed target. With an interval
            // of 1 and a target inside for 3.5 s, the target takes the entry hit plus ticks at 1,
            // 2 and 3 s.
            while (this._objectsHit.Count > 0)
            {
                yield return Wait.ForSecondsFixed(this.damageInterval);
                for (int i = 0; i < this._objectsHit.Count; i++)
                {
                    if (i >= this._objectsHit.Count) break;
                    this._attackHandler.HandleAttack(this._objectsHit[i].Value);
                }
            }
        }

        /// <summary>
        /// Disabling stops the damage loop and forgets all targets, so re-enabling starts from an
        /// empty list.
        /// </summary>
        private void OnDisable()
        {
            this._damageOverTimeCoroutine?.Stop();
            this._objectsHit.Clear();
        }

        private enum Shape
        {
            Box, Circle
        }

        private enum State
        {
            Inactive, Active, Hit
        }
    }
}
