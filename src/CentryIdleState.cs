/*
 * Moves an idle drone along a figure-eight around the point where it entered the state. Each
 * physics step computes the point on the curve for the current time. It sets the velocity to the
 * offset from the drone's position to that point, so the body is pulled along the path. Near each
 * horizontal end of the loop it turns the sprite around and plays the turning clip once.
 */
using System.Runtime.InteropServices.ComTypes;
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class CentryIdleState : EntityState<CentryController, CentrySettingsScriptableObject, CentryPhysics, CentryStats>
    {
        float timer;
        float idleSpeed;
        float horizontalAmplitude;
        float verticalAmplitude;
        Vector3 initialPosition;
        bool flip;

        public CentryIdleState(StateMachine stateMachine, CentryController controller, CentrySettingsScriptableObject settings, CentryPhysics physics, CentryStats stats) : base(stateMachine, controller, settings, physics, stats)
        { }

        public override void Start()
        {
            physics.EnablePathfinding(false);

            idleSpeed = controller.NewSettings.IdleSpeed;
            initialPosition = controller.transform.position;
            horizontalAmplitude = controller.NewSettings.IdleHorizontalAmplitude;
            verticalAmplitude = controller.NewSettings.IdleVerticalAmplitude;
            timer = 0;
            flip = false;
            controller.Visual.FlipX(-1);
            controller.Visual.CrossFade(controller.NewVisual.Clips.IdleHash, 0);
            base.Start();
        }

        public override void FixedUpdate()
        {
            float smoothVelocity = 0;
            horizontalAmplitude = Mathf.SmoothDamp(horizontalAmplitude, controller.NewSettings.IdleHorizontalAmplitude, ref smoothVelocity, 0.5f); ;
            verticalAmplitude = Mathf.SmoothDamp(verticalAmplitude, controller.NewSettings.IdleVerticalAmplitude, ref smoothVelocity, 0.5f); ;
            Vector2 currentPosition = physics.Position;
            // x uses cos(t·speed + π/2) and y uses sin(2·t·speed), so y completes two cycles per
            // horizontal cycle. With IdleSpeed 1, one full loop takes about 6.28 s.
            Vector2 newPosition = new Vector2(Mathf.Cos(timer * idleSpeed + Mathf.PI / 2) * horizontalAmplitude, Mathf.Sin(timer * 2 * idleSpeed) * verticalAmplitude) + (Vector2)initialPosition;
            Vector2 force = newPosition - currentPosition;

            physics.CurrentVelocity = force;
            timer += Time.deltaTime;
            float cosine = Mathf.Cos((timer * idleSpeed) + (Mathf.PI / 2));

            // |cos| ≥ 0.75 marks the stretch near either horizontal extreme. The flip flag lets
            // the turn fire once on entering that stretch and rearms only after leaving it.
            if (Mathf.Abs(cosine) >= 0.75f)
            {
                if (!flip)
                {
                    flip = true;
                    physics.HorizontalDirection = -Mathf.Sign(force.x);
                    controller.Visual.FlipX((int)physics.HorizontalDirection);
                    controller.Visual.CrossFade(controller.NewVisual.Clips.TurningAroundHash, 0);
                    return;
                }
            }
            else
            {
                flip = false;
            }
        }

        public override string ToString()
        {
            return "CentryIdleState";
        }
    }
}
