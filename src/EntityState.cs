/*
 * Gives each concrete entity state typed access to the parts of its entity: the constructor stores
 * the controller, settings, physics and stats it receives and reads the hit box from the
 * controller once, so these fields stay fixed for the state's life.
 */
namespace Melretec.EKP
{
    /// <summary>
    /// A state of an entity, with the entity's controller, settings, physics, stats and hit box.
    /// </summary>
    public abstract class EntityState<TController, TSettings, TPhysics, TStats> : State
        where TController : BaseEntityController
        where TSettings : BaseEntitySettings
        where TPhysics : BaseEntityPhysics
        where TStats : BaseEntityStats
    {
        protected readonly TController controller;
        protected readonly TSettings settings;
        protected readonly TPhysics physics;
        protected readonly TStats stats;
        protected readonly HitBox hitBox;

        protected EntityState(StateMachine stateMachine, TController controller, TSettings settings, TPhysics physics,
            TStats stats) : base(stateMachine)
        {
            this.controller = controller;
            this.settings = settings;
            this.physics = physics;
            this.stats = stats;
            // controller must not be null here.
            hitBox = controller.HitBox;
        }
    }
}
