// Stand-in for the A* Pathfinding Project's AIDestinationSetter: hands its target to the AIPath beside it.
using UnityEngine;

namespace Pathfinding
{
    public class AIDestinationSetter : MonoBehaviour
    {
        public Transform target;

        private void Update()
        {
            var ai = GetComponent<AIPath>();
            if (ai) ai.target = target;
        }
    }
}
