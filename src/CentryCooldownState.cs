/*
 * Holds a drone after an attack. It turns off pathfinding and halves its speed on entry. Each
 * physics step eases its rotation back to upright and its velocity toward zero. A progress value
 * rises from 0 to 1 over duration seconds, and once it reaches 1 Update hands control back to the
 * brain. The brain only enters this state with a positive duration, which it sets beforehand.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class CentryCooldownState : EntityState<CentryController, CentrySettingsScriptableObject, CentryPhysics, CentryStats>
    {
        public float duration { get; set; }
        float lerp;
        Quaternion startRotation;

        public CentryCooldownState(StateMachine stateMachine, CentryController controller, CentrySettingsScriptableObject settings, CentryPhysics physics, CentryStats stats) : base(stateMachine, controller, settings, physics, stats)
        { }

        public override void Start()
        {
            base.Start();
            physics.EnablePathfinding(false);
            lerp = 0;
            startRotation = controller.transform.rotation;
            controller.Visual.CrossFade(controller.NewVisual.Clips.CooldownHash, 0);
            physics.CurrentVelocity *= 0.5f;
        }

        public override void End()
        {
            controller.NewVisual.SpritesTrail.Stop();
            base.End();
        }

        public override void Update()
        {
            if (lerp >= 1)
                controller.Brain.OnCooldownFinished();
        }

        public override void FixedUpdate()
        {
            // The rotation blend uses a tenth of duration as its time scale. With duration 1 and a
            // 0.02 s fixed step, each step closes 20% of the remaining angle.
            controller.transform.rotation = Quaternion.Lerp(controller.transform.rotation, Quaternion.Euler(Vector3.zero), Time.deltaTime / (duration * 0.1f));
            lerp += Time.deltaTime / duration;
            lerp = Mathf.Clamp01(lerp);
            physics.CurrentVelocity = Vector2.Lerp(physics.CurrentVelocity, Vector2.zero, lerp);
        }

        public override string ToString()
        {
            return "CentryCooldownState";
        }
    }
}
