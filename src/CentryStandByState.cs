/*
 * Parks a drone out of action, with no pathfinding, velocity or gravity and its hurt box switched
 * off. End switches the hurt box back on. The state has no Update, so it never leaves by itself.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public class CentryStandByState : EntityState<CentryController, CentrySettingsScriptableObject, CentryPhysics, CentryStats>
    {
        public CentryStandByState(StateMachine stateMachine, CentryController controller, CentrySettingsScriptableObject settings, CentryPhysics physics, CentryStats stats) : base(stateMachine, controller, settings, physics, stats)
        { }

        public override void Start()
        {
            physics.EnablePathfinding(false);
            controller.NewVisual.SetTrigger(controller.NewVisual.Clips.StandByHash);
            physics.CurrentVelocity = Vector3.zero;
            physics.GravityScale = 0;

            // Re-enabled in End, after base.End.
            controller.HurtBox.gameObject.SetActive(false);
        }

        public override void End()
        {
            base.End();
            controller.HurtBox.gameObject.SetActive(true);
        }
    }
}
