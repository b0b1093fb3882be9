/*
 * Node of a branching path. GetNextWaypoint returns one branch chosen uniformly at random, or null
 * when there are none, which marks the end of a path. While the node is selected in the editor, a
 * line is drawn to each branch.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Melretec.EKP
{
    public class Waypoint : MonoBehaviour
    {
        [SerializeField] private List<Waypoint> branches;

        public Waypoint GetNextWaypoint()
        {
            if (branches.Count > 0)
            {
                var branchIndex = Random.Range(0, branches.Count);
                return branches[branchIndex];
            }
            else
            {
                return null;
            }
        }

        private void OnDrawGizmosSelected()
        {
            foreach (var branch in branches)
            {
                Debug.DrawLine(transform.position, branch.transform.position);
            }
        }
    }
}
