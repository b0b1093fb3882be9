/*
 * Adds the straight-line distance to the mecha and a settable target point shared by the attack
 * states.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public abstract class EnemyController : BaseEntityController
    {
        public virtual float DistanceToMecha => Vector2.Distance(MechaController.Instance.Center, Physics.Position);

        public Vector2 TargetPosition { get; set; }
    }
}
