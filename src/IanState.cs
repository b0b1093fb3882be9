/*
 * Base for the player's states: hands the controller's settings, physics and stats to EntityState
 * and keeps its input and visual for subclasses.
 */
namespace Melretec.EKP {
    public abstract class IanState : EntityState<IanController, IanSettings, IanPhysics, IanStats> {
        protected readonly IanInput input;
        protected readonly IanVisual visual;

        protected IanState(StateMachine stateMachine, IanController controller) : base(stateMachine, controller, controller.Settings, controller.Physics, controller.Stats) {
            input = controller.Input;
            visual = controller.Visual;
        }
    }
}
