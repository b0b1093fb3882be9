/*
 * Mirrors the player mecha's state on screen. Start subscribes to MechaController.Instance events
 * for damage, death, landing, shield hits and recovery, weapon shots and switches, and missile
 * ammo, then pulls the current weapon and missile counts once. Damage and landing shake the center
 * through Shaker and keep _shaking true until the shake completes; damage also refreshes the
 * health bar and runs a color interpolation. A shield hit that leaves shield above zero turns on
 * polling of the shield bars in FixedUpdate, which recovery turns off. Ammo widgets hide at zero
 * and turn red below a warning threshold.
 */
namespace Melretec.EKP
{
    using UnityEngine;
    using TMPro;
    using UnityEngine.UI;
    using UnityEngine.Events;

    public sealed class UIMechaHUD : MonoBehaviour
    {
        [SerializeField]
        private RectTransform container;
        [SerializeField]
        private RectTransform center;
        [SerializeField]
        private UIProgressBar healthBar;
        [SerializeField]
        private UIProgressBar shieldBar;
        [SerializeField]
        private Image recoveryBarImage;
        [SerializeField]
        private GameObject heavyMachineGun;
        [SerializeField]
        private TextMeshProUGUI heavyMachineGunTMP;
        [SerializeField]
        private GameObject laser;
        [SerializeField]
        private TextMeshProUGUI laserTMP;
        [SerializeField]
        private GameObject missiles;
        [SerializeField]
        private TextMeshProUGUI missilesTMP;
        [SerializeField]
        private float maxDistance;
        [SerializeField]
        private float smoothTime;
        [SerializeField] [Range(0.0f, 2.0f)]
        private float velocityInfluence;
        [SerializeField]
        private Shaker shaker;
        [SerializeField]
        private float interpolationTime;
        [SerializeField]
        private float interpolationRate;
        [SerializeField]
        private UIColorGroup colorGroup;

        private bool _shaking;
        /// <summary>
        /// While true, FixedUpdate copies the shield and recovery values every physics step. It is
        /// set only by a shield hit that leaves shield above zero and cleared only by shield
        /// recovery.
        /// </summary>
        private bool checkShield;
        /// <summary>
        /// Unity calls OnEnable before Start on the first enable, so this is still false then and
        /// subscribing is left to Start itself.
        /// </summary>
        private bool _started;
        private Vector3 _velocity;
        /// <summary>
        /// Falls back to zero when no MechaController instance exists.
        /// </summary>
        private Vector3 MechaVelocity => !MechaController.Instance ? Vector3.zero : MechaController.Instance.Physics.CurrentVelocity;

        private void Start()
        {
            _started = true;
            MechaController.Instance.TakeDamageState.OnStart += MechaOnTakeDamageStart;
            // Death reuses the damage handler, so dying also updates the health bar, shakes and
            // interpolates colors.
            MechaController.Instance.DieState.OnStart += MechaOnTakeDamageStart;
            MechaController.Instance.LandState.OnStart += MechaOnLandStart;
            MechaController.Instance.OnShieldHit += MechaOnShieldHit;
            MechaController.Instance.OnShieldRecovery += MechaOnShieldRecovery;
            MechaController.Instance.Shooter.OnWeaponShot += MechaOnWeaponShot;
            MechaController.Instance.Shooter.OnSwitchWeapon += MechaOnSwitchWeapon;
            MechaController.Instance.MissilesLauncher.OnUpdateAmmo += MechaOnMissilesUpdate;

            // Pulling the counts here makes the widgets correct before any event fires, including
            // after a re-enable.
            MechaOnSwitchWeapon();
            MechaOnMissilesUpdate();
        }

        /// <summary>
        /// Start adds the handlers the first time; a later enable adds back what OnDisable removed.
        /// </summary>
        private void OnEnable()
        {
            if (_started) Start();
        }

        private void OnDisable()
        {
            // Each removal mirrors a subscription in Start. An event added there without its
            // removal here would be subscribed twice after a disable and re-enable.
            MechaController.Instance.TakeDamageState.OnStart -= MechaOnTakeDamageStart;
            MechaController.Instance.DieState.OnStart -= MechaOnTakeDamageStart;
            MechaController.Instance.LandState.OnStart -= MechaOnLandStart;
            MechaController.Instance.OnShieldHit -= MechaOnShieldHit;
            MechaController.Instance.OnShieldRecovery -= MechaOnShieldRecovery;
            MechaController.Instance.Shooter.OnWeaponShot -= MechaOnWeaponShot;
            MechaController.Instance.Shooter.OnSwitchWeapon -= MechaOnSwitchWeapon;
            MechaController.Instance.MissilesLauncher.OnUpdateAmmo -= MechaOnMissilesUpdate;
        }

        private void MechaOnLandStart()
        {
            _shaking = true;

            // Landing uses Shake while damage and shield hits use ShakeSin; each passes center's
            // current position.
            shaker.Shake(center.position).OnComplete(() => _shaking = false);
        }

        private void MechaOnTakeDamageStart()
        {
            _shaking = true;

            // Health is read only when the damage or death state starts, so the bar changes only
            // on those events.
            healthBar.Progress = MechaController.Instance.Stats.HealthNormalized;

            shaker.ShakeSin(center.position).OnComplete(() => _shaking = false);

            colorGroup.InterpolateColor(interpolationTime, interpolationRate);
        }

        private void FixedUpdate()
        {
            if (checkShield)
            {
                recoveryBarImage.fillAmount = MechaController.Instance.Stats.ShieldRecoveryLerp;
                // The float cast keeps the ratio fractional when the stats are integers: 30 over
                // 100 gives 0.3 rather than 0.
                shieldBar.Progress = (float) MechaController.Instance.Stats.CurrentShield / MechaController.Instance.Stats.MaxShield;
            }
        }

        private void MechaOnShieldHit()
        {
            if (MechaController.Instance.Stats.CurrentShield > 0)
            {
                checkShield = true;
            }

            _shaking = true;
            // Each hit empties the recovery fill; FixedUpdate then refills it from
            // ShieldRecoveryLerp while checkShield is on.
            recoveryBarImage.fillAmount = 0;
            shieldBar.Progress = (float)MechaController.Instance.Stats.CurrentShield / MechaController.Instance.Stats.MaxShield;
            shaker.ShakeSin(center.position).OnComplete(() => _shaking = false);
        }

        private void MechaOnShieldRecovery()
        {
            checkShield = false;
            // Recovery sets both bars to full directly instead of reading the stats.
            shieldBar.Progress = 1;
            recoveryBarImage.fillAmount = 1;
        }

        private void MechaOnWeaponShot()
        {
            // Only weapon indices 2 and 3 have ammo readouts. A shot with any other index, such as
            // 1, leaves both counters unchanged.
            switch (MechaController.Instance.Shooter.WeaponIndex)
            {
                case 2:
                    UpdateHeavyMachineGun(MechaController.Instance.Shooter.Weapon.Ammo);
                    break;
                case 3:
                    UpdateLaser(MechaController.Instance.Shooter.Weapon.Ammo);
                    break;
            }
        }

        private void MechaOnSwitchWeapon()
        {
            switch (MechaController.Instance.Shooter.WeaponIndex)
            {
                // Index 1 hides both counters by passing zero; index 2 shows the machine gun and
                // hides the laser, and index 3 does the reverse. Any other index leaves both as
                // they were.
                case 1:
                    UpdateHeavyMachineGun(0);
                    UpdateLaser(0);
                    break;
                case 2:
                    UpdateHeavyMachineGun(MechaController.Instance.Shooter.Weapon.Ammo);
                    UpdateLaser(0);
                    break;
                case 3:
                    UpdateLaser(MechaController.Instance.Shooter.Weapon.Ammo);
                    UpdateHeavyMachineGun(0);
                    break;
            }
        }

        private void MechaOnMissilesUpdate()
        {
            UpdateMissiles(MechaController.Instance.MissilesLauncher.Ammo);
        }

        public void UpdateHeavyMachineGun(int value) =>
            UpdateWeapon(value, heavyMachineGun, heavyMachineGunTMP);

        public void UpdateLaser(int value) =>
            UpdateWeapon(value, laser, laserTMP);

        /// <summary>
        /// With a warning value of 0, a positive missile count never turns red.
        /// </summary>
        public void UpdateMissiles(int value) =>
            UpdateWeapon(value, missiles, missilesTMP, 0);

        /// <summary>
        /// Zero hides the widget and writes "0". Any other value shows it, colors it red when below
        /// warningValue (default 20) and white otherwise, then writes the number. For example, 15
        /// gives a red "15" and 20 a white "20". The container parameter hides the field of the
        /// same name inside this method.
        /// </summary>
        private void UpdateWeapon(int value, GameObject container, TextMeshProUGUI textMeshPro, int warningValue = 20)
        {
            if (value == 0)
            {
                container.SetActive(false);
                textMeshPro.SetText("0");
            }
            else
            {
                container.SetActive(true);

                if (value < warningValue)
                {
                    textMeshPro.color = Color.red;
                }
                else
                {
                    textMeshPro.color = Color.white;
                }
                
                textMeshPro.SetText(value.ToString());
            }
        }
    }
}
