using System.Collections.Generic;
using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Finds the targets within a radius and a view angle that no obstacle hides.
    /// </summary>
    public sealed class FieldOfView : MonoBehaviour
    {
        private const int MAX_TARGETS = 16;

        [HideInInspector] public List<Transform> visibleTargets = new List<Transform>();

        private readonly Collider2D[] _targetsInRadius = new Collider2D[MAX_TARGETS];

        /// <summary>
        /// Fills visibleTargets, nearest first, with the targets inside viewRadius and within half
        /// of viewAngle (degrees) of direction, with no obstacle between.
        /// </summary>
        public void FindVisibleTargets(Vector2 origin, Vector2 direction, float viewRadius, float viewAngle,
            LayerMask targetMask, LayerMask obstacleMask)
        {
            visibleTargets.Clear();
            int count = Physics2D.OverlapCircleNonAlloc(origin, viewRadius, _targetsInRadius, targetMask);

            for (int i = 0; i < count; i++)
            {
                var target = _targetsInRadius[i].transform;
                var toTarget = (Vector2)target.position - origin;
                if (Vector2.Angle(direction, toTarget) > viewAngle / 2) continue;
                if (Physics2D.Raycast(origin, toTarget.normalized, toTarget.magnitude, obstacleMask)) continue;
                if (!visibleTargets.Contains(target)) visibleTargets.Add(target);
            }

            visibleTargets.Sort((a, b) =>
                Vector2.Distance(origin, a.position).CompareTo(Vector2.Distance(origin, b.position)));
        }
    }
}
