/*
 * Base for every mecha state. It caches the controller's input and shooter next to what the entity
 * state receives, and it adds a state change that can first consume the queued input command.
 */
namespace Melretec.EKP
{
    public abstract class MechaState : EntityState<MechaController, MechaSettingsScriptableObject, MechaPhysics, MechaStats>
    {
        protected readonly MechaInput input;
        protected readonly MechaShooter shooter;

        protected MechaState(StateMachine stateMachine, MechaController controller) : base(stateMachine, controller, controller.Settings, controller.Physics, controller.Stats)
        {
            input = controller.Input;
            shooter = controller.Shooter;
        }

        /// <summary>
        /// Lets callers write `ChangeState(next, Dequeue)` as a readable flag.
        /// </summary>
        protected const bool Dequeue = true;

        /// <summary>
        /// Dequeuing before the change removes the command that caused it, so the next state
        /// doesn't act on it again.
        /// </summary>
        protected void ChangeState(MechaState state, bool dequeue = false)
        {
            if (dequeue)
            {
                input.DequeueCommand();
            }

            base.ChangeState(state);
        }
    }
}
