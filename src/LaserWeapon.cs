/*
 * Beam weapon whose beam is updated in both FixedUpdate and LateUpdate. Each update raycasts along
 * direction for up to maxDistance, draws the line to the nearest hit and moves the contact effect
 * there. While the weapon is active, UpdateRate calls MakeDamage every RateTime seconds.
 * MakeDamage damages whatever IDamageTaker the latest raycast found. The beam fades in after
 * Trigger and out after Stop through lineRendererLerp, and a sound instance plays from Trigger
 * until Stop.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;

namespace Melretec.EKP
{
    /// <summary>
    /// Fires a laser beam that damages the closest target it hits at a fixed rate, until stopped or out of ammo.
    /// </summary>
    public class LaserWeapon : Weapon
    {
        [field: SerializeField] public EventReference fmodEvent { get; private set; }
        [SerializeField] private float maxDistance = 100f;
        [SerializeField] private float rayWidth = 0.15f;
        [SerializeField] private float rateTime;
        [SerializeField] private bool infinity;
        [SerializeField] private int damage;
        [SerializeField] private LayerMask targetLayerMask;
        [SerializeField] private ParticleSystem originEmissionVFX;
        [SerializeField] private ParticleSystem contactVFX;
        [SerializeField] private Transform triggerPoint;
        [SerializeField] LineRenderer lineRenderer;
        [SerializeField] private Color color1;
        [SerializeField] private Color color2;

        protected bool renderingLine;
        protected AttackInfo attackInfo;
        /// <summary>
        /// Holds up to 16 hits per cast; any further hits along the ray are not seen.
        /// </summary>
        protected RaycastHit2D[] results = new RaycastHit2D[16];
        /// <summary>
        /// Fade level from 0 to 1; the beam width is rayWidth times its square.
        /// </summary>
        protected float lineRendererLerp;
        protected Vector3 lastPosition;
        protected int ammo;
        EventInstance soundInstance;
        private IDamageTaker damageTakerTarget;

        private void Awake()
        {
            attackInfo = new AttackInfo
            {
                Attacker = transform,
                DamageType = DamageType.Laser,
                DamageAmount = damage
            };
        }

        private void Start()
        {
            contactVFX.Stop();
            contactVFX.Clear();
            originEmissionVFX.Stop();
            originEmissionVFX.Clear();
            // Makes sure the weapon starts inactive, with no beam until Trigger.
            Stop();
            // Created once and reused for every Trigger; OnDestroy stops and releases it.
            soundInstance = RuntimeManager.CreateInstance(fmodEvent);
        }

        private void FixedUpdate()
        {
            UpdateRate();
            UpdateLaser();
        }

        private void LateUpdate()
        {
            UpdateLaser();
        }

        private void OnDestroy()
        {
            StopInstance(soundInstance);
        }

        private void UpdateLaser()
        {
            if (!IsActive)
            {
                // After Stop, the beam keeps being drawn while it fades. Only once the fade level
                // has reached 0 does a later update remove the line and clear both effects.
                if (renderingLine)
                {
                    if (lineRendererLerp <= 0)
                    {
                        renderingLine = false;
                        lineRenderer.positionCount = 0;
                        originEmissionVFX.Stop();
                        originEmissionVFX.Clear();
                        contactVFX.Stop();
                        contactVFX.Clear();
                    }
                    UpdateLineRenderer();
                    // Changes by 1/0.15 per second, once a frame (not again in FixedUpdate), so a
                    // full fade takes about 0.15 s.
                    if (!Time.inFixedTimeStep)
                        lineRendererLerp -= Time.deltaTime / 0.15f;
                    // Clamping keeps the fade level from going below 0 while frames keep coming
                    // in.
                    lineRendererLerp = Mathf.Clamp01(lineRendererLerp);
                }
                return;
            }
            if (!originEmissionVFX.isPlaying)
                originEmissionVFX.Play();

            if (!contactVFX.isPlaying)
                contactVFX.Play();
            
            UpdateLineRenderer();
            // Same per-frame rate as the fade-out, so a full fade-in also takes about 0.15 s.
            if (!Time.inFixedTimeStep)
                lineRendererLerp += Time.deltaTime / 0.15f;
            lineRendererLerp = Mathf.Clamp01(lineRendererLerp);
        }

        private void UpdateLineRenderer()
        {
            // Defaults to the beam's full length, so with no hit the line ends in empty space and
            // there is no target.
            lastPosition = triggerPoint.position + direction * maxDistance;
            damageTakerTarget = null;
            int count = Physics2D.RaycastNonAlloc(triggerPoint.position, direction, results, maxDistance, targetLayerMask);
            // Starts above any distance the cast can return, so the first hit always replaces it.
            float storeMinDistance = maxDistance * 2f;
            
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    Vector2 nextPosition = results[i].point;
                    float distance = Vector2.Distance(triggerPoint.position, nextPosition);
                    // Keeps the nearest hit. With hits at 4 and 7 units, the beam ends at 4, and
                    // the target is that collider's IDamageTaker or null. A nearer object without
                    // one therefore shields things behind it.
                    if (distance < storeMinDistance)
                    {
                        storeMinDistance = distance;
                        lastPosition = nextPosition;
                        damageTakerTarget = results[i].collider.GetComponent<IDamageTaker>();
                    }
                }
            }
            // Squaring makes the fade-in start thin. Example: rayWidth 0.15 at a fade level of 0.5
            // gives 0.0375.
            lineRenderer.widthMultiplier = rayWidth * lineRendererLerp * lineRendererLerp;
            lineRenderer.positionCount = 2;
            lineRenderer.SetPosition(0, triggerPoint.position);
            lineRenderer.SetPosition(1, lastPosition);
            contactVFX.transform.position = lastPosition;
        }

        public override bool IsOneShot => false;
        public override float RateTime => rateTime;

        public override int Ammo
        {
            get { return infinity ? -1 : ammo; }
            set { ammo = value; }
        }

        /// <summary>
        /// The laser fires straight along its direction, so a target is ignored.
        /// </summary>
        public override void SetTarget(Transform target) { }

        public override void Trigger()
        {
            if (Ammo == 0)
                return;

            base.Trigger();

            PlayInstance(soundInstance);
            // Restarts the fade-in from zero on every Trigger.
            lineRendererLerp = 0f;
            renderingLine = true;
            originEmissionVFX.Play();
            contactVFX.Play();
            damageTakerTarget = null;
        }

        public override void Stop()
        {
            if (soundInstance.isValid())
                soundInstance.stop(STOP_MODE.ALLOWFADEOUT);                
            base.Stop();            
        }
        
        protected override void MakeDamage()
        {
            // An Ammo value of -1 means infinity; otherwise each tick uses one ammo, even when no
            // target is in the beam.
            if (Ammo != -1)
                ammo--;

            if (damageTakerTarget != null)
                HandleAttack(damageTakerTarget);

            if (Ammo == 0)
                Stop();
        }

        public override void HandleAttack(IDamageTaker damageTaker)
        {
            attackInfo.HitDirection = direction;
            damageTaker.TakeDamage(attackInfo);
        }

        public void StopInstance(EventInstance instance)
        {
            if (instance.isValid())
            {
                instance.stop(STOP_MODE.ALLOWFADEOUT);
                instance.release();
            }
        }

        public void PlayInstance(EventInstance instance)
        {
            if (instance.isValid())
            {
                instance.start();
            }
        }
    }
}
