/*
 * Base for follower states that keeps the controller and its settings, pathfinder and visuals in
 * fields, so subclasses such as the stairs state can use them directly.
 */
namespace Melretec.EKP
{
    public class FollowerState : State
    {
        protected FollowerController Controller;
        protected FollowerSettings Settings;
        protected FollowerPathfinder Pathfinder;
        protected FollowerVisuals Visuals;

        public FollowerState(StateMachine stateMachine, FollowerController controller) : base(stateMachine)
        {
            Controller = controller;
            // These are read once here, so the controller must already have them set when states
            // are constructed.
            Settings = controller.Settings;
            Pathfinder = controller.PathFinder;
            Visuals = controller.Visuals;
        }
    }
}
