/*
 * Launches the drill from FromPoint in an arc, spinning it half a turn, and then aims it at the
 * player's mecha before switching to anticipation. FixedUpdate runs the 0.5-second arc until lerp
 * reaches 1, then spends 0.75 seconds turning and backing off. Update watches aimLerp to leave the
 * state.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public class Boss3DrillEjectState : Boss3DrillState
    {
        public Vector2 FromPoint { get; set; }
        /// <summary>
        /// Set by Boss3Drill.Eject before the state starts. Its sign picks the spin direction and
        /// its size the sideways travel.
        /// </summary>
        public float horizontalOffset;

        private Vector3 ToPoint;

        private float angle;
        private float angleStart;

        private float lerp;
        private float aimLerp;

        public Boss3DrillEjectState(Boss3Drill controller) : base(controller)
        {
        }

        public override void Start()
        {
            aimLerp = lerp = 0f;

            // Pointing the drill up before reading the z angle makes angleStart the upright angle,
            // so the spin always starts from vertical.
            controller.transform.right = Vector2.up;
            angleStart = controller.transform.eulerAngles.z;
            angle = angleStart;

            controller.transform.position = FromPoint;

            controller.SpriteRenderer.gameObject.SetActive(true);

            controller.Rigidbody.isKinematic = true;
            controller.Rigidbody.velocity = Vector2.zero;
        }

        public override void Update()
        {
            base.Update();

            if (aimLerp >= 1f)
            {
                controller.StateMachine.ChangeState(controller.AnticipationState);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Once the arc is done, each step turns the facing toward the mecha's centre and
            // slides back up to one unit behind the arc's end point along that facing.
            if (lerp >= 1f)
            {
                Vector3 direction = ((Vector3)MechaController.Instance.Center - controller.transform.position).normalized;
            
                controller.transform.right = Vector3.Lerp(controller.transform.right, direction, Time.deltaTime / 0.15f);
                controller.transform.position = Vector3.Lerp(ToPoint, ToPoint - controller.transform.right * 1f, aimLerp);
                aimLerp += Time.deltaTime / 0.75f;
                aimLerp = Mathf.Clamp01(aimLerp);

                return;
            }

            lerp += Time.deltaTime / 0.5f;
            lerp = Mathf.Clamp01(lerp);
            // The vertical term sin(π·lerp)·2.5 peaks 2.5 units up at lerp 0.5 and returns to 0 at
            // 1. For example, with offset -2 the drill lands 2 units to one side, turned +180°
            // from upright.
            ToPoint = FromPoint + Vector2.up * Mathf.Sin(Mathf.PI * lerp) * 2.5f + Vector2.right * horizontalOffset * lerp;
            controller.transform.position = ToPoint;
            angle = Mathf.Lerp(angleStart, angleStart + (-180f * Mathf.Sign(horizontalOffset)), lerp);
            controller.transform.rotation = Quaternion.Euler(0f, 0f, angle);

            if (lerp >= 1f)
            {
                controller.Animator.CrossFade(Animator.StringToHash("Boss3Drill@Anticipation"), 0f);
            }
        }
    }
}
