/*
 * Handles the mecha's aiming and firing. Each fixed step it turns mouse cursor or stick input into
 * an aim point and classifies that point into one of four body poses using angle thresholds that
 * are mirrored when facing left. It then rotates the matching arm, moves the current weapon to
 * that pose's fire point, and fires on a queued Shoot command or while shoot is held. A 0.5-second
 * timer, refreshed by aiming or shooting, keeps the shoot animation layer, the aimed torso and
 * arm, and the weapon visual active, and it hides the shield visual. Slot 1 is the fallback
 * weapon: an empty weapon reverts to it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Melretec.EKP
{
    public sealed class MechaShooter : MonoBehaviour
    {
        /// <summary>
        /// The pose chosen from the aim angle. Each value has its own torso, arm and fire point.
        /// </summary>
        public enum DirectionMode
        {
            Forward,
            Upward,
            Backward,
            Downward
        }

        /// <summary>
        /// The active weapon object. It always refers to one of the three serialized slots once
        /// `Start` has run.
        /// </summary>
        public Weapon Weapon { get; private set; }
        public int WeaponIndex { get; private set; }
        /// <summary>
        /// The weapon receives this event's delegate through `SetOnShot`. Delegates are immutable,
        /// so handlers added after a weapon switch only reach the weapon at the next
        /// `SwitchWeapon`.
        /// </summary>
        public event Action OnWeaponShot;
        public event Action OnSwitchWeapon;

        [SerializeField] private Weapon weapon1;
        [SerializeField] private Weapon weapon2;
        [SerializeField] private Weapon weapon3;
        [SerializeField] private MechaAudioHandler mechaAudioHandler;
        [SerializeField] private MechaPhysics mechaPhysics;
        [SerializeField] private MechaInput input;
        [SerializeField] private MechaController mechaController;

        [SerializeField] private Animator animator;
        [SerializeField] private Transform shootPivot;
        [SerializeField] private GameObject cursor;

        [SerializeField] private GameObject forwardTorso;
        [SerializeField] private GameObject backwardTorso;
        [SerializeField] private GameObject upwardTorso;
        [SerializeField] private GameObject downwardTorso;

        [SerializeField] private GameObject forwardArm;
        [SerializeField] private GameObject backwardArm;
        [SerializeField] private GameObject upwardArm;
        [SerializeField] private GameObject downwardArm;

        [SerializeField] private Transform forwardFirePoint;
        [SerializeField] private Transform backwardFirePoint;
        [SerializeField] private Transform upwardFirePoint;
        [SerializeField] private Transform downwardFirePoint;

        [SerializeField] private ParticleSystem dropWeaponParticleSystem;

        [Space]
        [SerializeField] private int shootAnimationLayerId;

        /// <summary>
        /// Angles in degrees, counter-clockwise from +x in the range 0 to 360, used when facing
        /// right. They are tested in the order forward, upward, backward, downward, so they must
        /// ascend in that order for each band to be reachable.
        /// </summary>
        [SerializeField] private float forwardDirectionModeThresholdAngle;
        [SerializeField] private float upwardDirectionModeThresholdAngle;
        [SerializeField] private float backwardDirectionModeThresholdAngle;
        [SerializeField] private float downwardDirectionModeThresholdAngle;

        /// <summary>
        /// The set used when facing left. It is tested in the order backward, upward, forward,
        /// downward, so it must ascend in that order.
        /// </summary>
        [SerializeField] private float invertedForwardDirectionModeThresholdAngle;
        [SerializeField] private float invertedUpwardDirectionModeThresholdAngle;
        [SerializeField] private float invertedBackwardDirectionModeThresholdAngle;
        [SerializeField] private float invertedDownwardDirectionModeThresholdAngle;

        /// <summary>
        /// This is copied from `Time.deltaTime` inside `FixedUpdate`, where Unity returns the fixed
        /// step. It is used to count the animation timer down.
        /// </summary>
        private float physicsDeltaTime;

        /// <summary>
        /// Seconds left in which the shoot layer stays at full weight. It is reset to 0.5 by lock,
        /// shoot or `Trigger`, and reduced once per fixed step.
        /// </summary>
        private float animationLayerWeightTime;

        private Vector2 cursorPosition;
        private Vector2 aimPoint;
        private Vector2 lastRawInputMovementDirection;
        private bool usingMouse;
        private bool IsEnabled;

        /// <summary>
        /// `FixedUpdate` and `LateUpdate` check this first, so a dead mecha stops its weapon, hides
        /// the cursor and keeps the shield visual off.
        /// </summary>
        private bool IsPlayerDead => mechaController.IsDead();

        /// <summary>
        /// Shooting is blocked in dodge, guard, turn-around, land, missile and waiting states; when this
        /// turns false while firing, UpdateShooting stops the weapon.
        /// </summary>
        private bool CanPlayerShoot
        {
            get
            {
                State currentState = mechaController.StateMachine.CurrentState;
                // Each test compares the current state against the controller's own state
                // instances by reference.
                return currentState != mechaController.DodgeState && currentState != mechaController.GuardState && 
                       currentState != mechaController.TurnAroundState && currentState != mechaController.LandState &&
                       currentState != mechaController.ShootMissilesState && currentState != mechaController.WaitingState;
            }
        }

        /// <summary>
        /// The order matters here. `OnShot` is subscribed before `SwitchWeapon` so the delegate
        /// handed to weapon 1 already plays the gunshot. `weaponContainer` and `armDirection` get
        /// values before any `Trigger` can run, and `Weapon` is set first so `SwitchWeapon` has a
        /// current weapon to stop. Passing `playDrop` as false avoids spawning drop particles at
        /// startup.
        /// </summary>
        private void Start()
        {
            Cursor.visible = false;

            InputGame.OnInputSchemeChanged += OnInputSchemeChanged;
            GameManager.Instance.OnStateChanged += OnGameStateChanged;
            OnWeaponShot += OnShot;

            weaponContainer = forwardFirePoint;
            armDirection = Vector3.right;

            // Applies the current scheme once, because the event only reports later changes.
            OnInputSchemeChanged(InputGame.CurrentControlScheme);

            Weapon = weapon1;
            SwitchWeapon(1, false);

            OnSwitchWeapon?.Invoke();
        }

        private void OnDestroy()
        {
            GameManager.Instance.OnStateChanged -= OnGameStateChanged;
            InputGame.OnInputSchemeChanged -= OnInputSchemeChanged;
            OnWeaponShot -= OnShot;
        }

        private void Update()
        {
            // The cursor is only tracked when a mouse is in use. Stick aiming ignores
            // `cursorPosition` and builds its own aim point in `UpdateShooting`.
            if (usingMouse)
            {
                if (mechaController.StateMachine.CurrentState == mechaController.DieState)
                {
                    return;
                }
                
                // Converts the screen position to a `Vector2`, dropping the world z.
                // `UpdateShooting` reads this as the aim point on the next fixed step.
                cursorPosition = Camera.main.ScreenToWorldPoint(input.CursorPosition);
                // `t = deltaTime / 0.05` makes the cursor close about a third of the gap per frame
                // at 60 fps (0.0167 / 0.05). At 20 fps or slower, `t` reaches 1 and
                // `Vector3.Lerp`, which clamps `t`, snaps the cursor straight to the target.
                cursor.transform.position = Vector3.Lerp(cursor.transform.position, cursorPosition, Time.deltaTime / 0.05f);
            }
        }

        private void FixedUpdate()
        {
            if (IsPlayerDead)
            {
                if (Weapon.IsActive)
                {
                    Weapon.Stop();
                }

                cursor.gameObject.SetActive(false);

                return;
            }

            physicsDeltaTime = Time.deltaTime;

            UpdateShooting();
        }

        private void LateUpdate()
        {
            if (IsPlayerDead)
            {
                mechaController.NewVisual.EnableShield(false);
                return;
            }

            // The shield visual is hidden while the shoot pose is showing and shooting is enabled.
            // Otherwise it is turned on if shield remains; with no shield left, this branch leaves
            // the visual unchanged.
            if (animationLayerWeightTime > 0 && IsEnabled)
            {
                mechaController.NewVisual.EnableShield(false);
            }
            else
            {
                if (mechaController.Stats.ShieldAvailable)
                {
                    mechaController.NewVisual.EnableShield(true);
                }
            }
        }

        private void OnGameStateChanged(GameState state)
        {
            if (state != GameState.Gameplay)
            {
                Cursor.visible = false;
            }
        }

        /// <summary>
        /// With a mouse, the in-game cursor object replaces the system pointer. With any other
        /// scheme, the object is hidden and the system pointer is shown again. The null checks
        /// allow this to run without a cursor assigned.
        /// </summary>
        private void OnInputSchemeChanged(InputScheme inputScheme)
        {
            usingMouse = InputGame.UsingMouse;
            if (usingMouse)
            {
                if (cursor != null)
                {
                    cursor.SetActive(true);
                }

                Cursor.visible = false;
            }
            else
            {
                if (cursor != null)
                {
                    cursor.SetActive(false);
                }

                Cursor.visible = true;
            }
        }

        /// <summary>
        /// `IsEnabled` only gates the actual weapon trigger. Aiming, poses and the shoot animation
        /// still run while disabled.
        /// </summary>
        public void Enable()
        {
            animator.SetBool("CanShoot", true);
            IsEnabled = true;
        }

        public void Disable()
        {
            animator.SetBool("CanShoot", false);
            IsEnabled = false;
        }

        /// <summary>
        /// Ammo is added only for slots 2 and 3, and it accumulates on the weapon object. For
        /// example, picking up slot 2 with 30 ammo when it still holds 10 leaves 40. Picking up
        /// slot 1 switches to it through the default `playDrop`, so the drop particles play at the
        /// old weapon.
        /// </summary>
        public void PickupWeapon(int index, int ammo)
        {
            mechaController.NewVisual.BlinkColor = Color.cyan;
            mechaController.NewVisual.Blink(BlinkType.FadeOneShot, 0.5f);
            mechaController.AudioHandler.PlayLoadWeapon();
            
            SwitchWeapon(index);
            if (index != 1)
            {
                Weapon.Ammo += ammo;
            }

            OnSwitchWeapon?.Invoke();
        }

        /// <summary>
        /// Stops the outgoing weapon so it doesn't keep firing after the swap. `WeaponIndex` is
        /// written even for an index outside 1 to 3, in which case no case matches and `Weapon`
        /// stays as it was but is re-bound to `OnWeaponShot`. Slot 1 hides the weapon visual, while
        /// slots 2 and 3 show it.
        /// </summary>
        private void SwitchWeapon(int index, bool playDrop = true)
        {
            WeaponIndex = index;

            if (Weapon != null)
            {
                if (Weapon.IsActive)
                {
                    Weapon.Stop();
                }

                // Drop particles play only when falling back to slot 1, placed where the outgoing
                // weapon was.
                if (index == 1 & playDrop)
                {
                    dropWeaponParticleSystem.transform.position = Weapon.transform.position;
                    dropWeaponParticleSystem.Play();
                }
            }

            switch (index)
            {
                case 1:
                    mechaController.NewVisual.EnableWeapon(false);
                    Weapon = weapon1;
                    break;
                case 2:
                    mechaController.NewVisual.EnableWeapon(true);
                    Weapon = weapon2;
                    break;
                case 3:
                    mechaController.NewVisual.EnableWeapon(true);
                    Weapon = weapon3;
                    break;
            }

            Weapon.SetOnShot(OnWeaponShot);
        }

        /// <summary>
        /// Set once in this component's lifetime. Before the stick first passes the threshold, the
        /// first aim defaults to the facing direction. After that, a centred stick keeps the last
        /// aimed direction.
        /// </summary>
        private bool usedAtLeastOneTime;

        private void UpdateShooting()
        {
            // Holding lock or shoot keeps the timer topped up at 0.5. After release, at a 0.02 s
            // fixed step, it takes about 25 steps to run out.
            if (input.HoldingLock || input.HoldingShoot)
            {
                animationLayerWeightTime = 0.5f;
            }

            var shootPosition = (Vector2)shootPivot.position;
            if (usingMouse)
            {
                aimPoint = cursorPosition;
            }
            else
            {
                if (input.HoldingLock)
                {
                    // Stick input at magnitude 0.5 or below is treated as no input, so the
                    // previous aim direction is kept instead of jittering near the centre.
                    if (input.RawDirection.magnitude > 0.5f)
                    {
                        lastRawInputMovementDirection = input.RawDirection.normalized;
                    }
                    else if(!usedAtLeastOneTime)
                    {
                        usedAtLeastOneTime = true;
                        lastRawInputMovementDirection = Vector2.right * mechaPhysics.HorizontalDirection;
                    }
                }
                else
                {
                    if (input.RawDirection.magnitude > 0.5f)
                    {
                        var movementDirection = input.RawDirection.normalized;
                        // While `CoyoteTimer` is positive, the downward part of the stick is
                        // dropped before normalizing. For example, (0.6, -0.8) becomes (0.6, 0)
                        // and then (1, 0).
                        if (mechaPhysics.CoyoteTimer > 0)
                        {
                            movementDirection.y = Mathf.Clamp01(movementDirection.y);
                            lastRawInputMovementDirection = movementDirection.normalized;
                        }
                        else
                        {
                            lastRawInputMovementDirection = movementDirection.normalized;
                        }
                    }
                    else if(!usedAtLeastOneTime)
                    {
                        usedAtLeastOneTime = true;
                        lastRawInputMovementDirection = Vector2.right * mechaPhysics.HorizontalDirection;
                    }
                }

                // The aim point is placed 100 units along the stick direction. Directions measured
                // from the differently placed arms then stay close to the stick direction itself.
                aimPoint = shootPosition + lastRawInputMovementDirection * 100f;
            }
            
            // The pose is chosen from the shoot pivot, but each arm's rotation is then computed
            // from that arm's own position toward the same aim point.
            DirectionMode mode = CalculateCustomDirectionMode((aimPoint - shootPosition).normalized);
            switch (mode)
            {
                case DirectionMode.Forward:
                    armDirection = (aimPoint - (Vector2)forwardArm.transform.position).normalized;
                    var forwardArmAngle = Mathf.Atan2(armDirection.y, armDirection.x) * Mathf.Rad2Deg;
                    // When facing left, the angle is mirrored as `180 - a` and then multiplied by
                    // `HorizontalDirection`. With -1, aiming up-left at 150° gives 30 and then
                    // -30; aiming straight left (180°) gives 0.
                    if (mechaPhysics.HorizontalDirection < 0)
                    {
                        forwardArmAngle = -(forwardArmAngle - 180);
                    }
                    forwardArm.transform.rotation = Quaternion.Euler(0, 0, 0 + forwardArmAngle * mechaPhysics.HorizontalDirection);
                    weaponContainer = forwardFirePoint;
                    break;
                case DirectionMode.Backward:
                    armDirection = (aimPoint - (Vector2)backwardArm.transform.position).normalized;
                    var backwardArmAngle = Mathf.Atan2(armDirection.y, armDirection.x) * Mathf.Rad2Deg;
                    if (mechaPhysics.HorizontalDirection < 0)
                    {
                        backwardArmAngle = -(backwardArmAngle - 180);
                    }
                    // The backward arm is offset by 180° on top of the mirrored angle, so it is
                    // rotated from the opposite side.
                    backwardArm.transform.rotation = Quaternion.Euler(0, 0, 180 + backwardArmAngle * mechaPhysics.HorizontalDirection);
                    weaponContainer = backwardFirePoint;
                    break;
                case DirectionMode.Upward:
                    armDirection = (aimPoint - (Vector2)upwardArm.transform.position).normalized;
                    var upwardArmAngle = Mathf.Atan2(armDirection.y, armDirection.x) * Mathf.Rad2Deg;
                    if (mechaPhysics.HorizontalDirection < 0)
                    {
                        upwardArmAngle = -(upwardArmAngle - 180);
                    }
                    upwardArm.transform.rotation = Quaternion.Euler(0, 0, 0 + upwardArmAngle * mechaPhysics.HorizontalDirection);
                    weaponContainer = upwardFirePoint;
                    break;
                case DirectionMode.Downward:
                    armDirection = (aimPoint - (Vector2)downwardArm.transform.position).normalized;
                    var downwardArmAngle = Mathf.Atan2(armDirection.y, armDirection.x) * Mathf.Rad2Deg;
                    if (mechaPhysics.HorizontalDirection < 0)
                    {
                        downwardArmAngle = -(downwardArmAngle - 180);
                    }
                    downwardArm.transform.rotation = Quaternion.Euler(0, 0, 0 + downwardArmAngle * mechaPhysics.HorizontalDirection);
                    weaponContainer = downwardFirePoint;
                    break;
            }

            // The queue is only peeked. Any command other than Shoot is left for the states to
            // consume, and each queued Shoot fires one `Trigger`.
            if (input.TryPeekCommand(out InputCommand command))
            {
                if (command == InputCommand.Shoot)
                {
                    input.DequeueCommand();
                    Trigger(weaponContainer, armDirection);
                }
            }

            // Releasing shoot, or entering a state that blocks shooting, stops an active weapon
            // and the shooting animation.
            if (!input.HoldingShoot || !CanPlayerShoot)
            {
                if (Weapon.IsActive)
                {
                    animator.SetBool("IsShooting", false);
                    Weapon.Stop();
                }
            }
            else
            {
                // A weapon with no ammo is swapped for slot 1 before it is positioned and fired.
                if (Weapon.Ammo == 0)
                {
                    SwitchWeapon(1);
                }
                
                // This is invoked on every fixed step while shoot is held, not only on an actual
                // switch.
                OnSwitchWeapon?.Invoke();
                
                Weapon.Inertia = mechaPhysics.CurrentVelocity;
                Weapon.transform.position = weaponContainer.position;
                Weapon.transform.localScale = Vector3.one;
                Weapon.transform.right = armDirection;

                Weapon.Inertia = mechaPhysics.CurrentVelocity;

                // A held trigger starts the weapon only when it is inactive. An active weapon
                // keeps running while its position, direction and inertia are refreshed above.
                if (!Weapon.IsActive)
                {
                    Trigger(weaponContainer, armDirection);
                }
            }

            if (animationLayerWeightTime > 0)
            {
                SwitchTorso(mode);
                SwitchArm(mode);
                
                // Weapon 3 is detached from its parent and placed by hand at the fire point while
                // the shoot pose is showing.
                if (Weapon == weapon3)
                {
                    Weapon.transform.parent = null;
                    Weapon.transform.position = weaponContainer.position;
                    Weapon.transform.localScale = Vector3.one;
                    Weapon.transform.right = armDirection;
                }
            }
            else
            {
                SwitchTorso(DirectionMode.Forward);
                SwitchArm(DirectionMode.Forward);
            }

            // The layer weight is all or nothing: 1 while the timer is positive, otherwise 0.
            animator.SetLayerWeight(shootAnimationLayerId, animationLayerWeightTime > 0 ? 1 : 0);
            if (Weapon != weapon1)
            {
                mechaController.NewVisual.EnableWeapon(animationLayerWeightTime > 0 ? true : false);
            }
            // The timer goes below zero and stays negative until input resets it, so each `> 0`
            // test treats any negative value as expired.
            animationLayerWeightTime -= physicsDeltaTime;
        }

        /// <summary>
        /// These parameters shadow the fields of the same names. Callers pass the fire point and
        /// direction chosen for the current pose.
        /// </summary>
        private void Trigger(Transform weaponContainer, Vector3 armDirection)
        {
            animator.SetBool("IsShooting", true);
            animationLayerWeightTime = 0.5f;
            animator.SetLayerWeight(shootAnimationLayerId, 1f);
            // Advances the animator right away, so the shooting pose is applied in this step
            // rather than on the next animator pass.
            animator.Update(Time.deltaTime);

            // The animation state above is set even when the weapon can't fire. Only the actual
            // trigger depends on `IsEnabled` and `CanPlayerShoot`.
            if (IsEnabled && CanPlayerShoot)
            {
                if (Weapon.Ammo == 0)
                {
                    SwitchWeapon(1);
                    OnSwitchWeapon?.Invoke();
                }

                Weapon.transform.position = weaponContainer.position;
                Weapon.transform.localScale = Vector3.one;
                Weapon.transform.right = armDirection;

                Weapon.Inertia = mechaPhysics.CurrentVelocity;
                Weapon.Trigger();
            }
        }

        /// <summary>
        /// Exactly one torso object is active at a time. The arm switch below follows the same
        /// pattern.
        /// </summary>
        private void SwitchTorso(DirectionMode mode)
        {
            forwardTorso.SetActive(mode == DirectionMode.Forward);
            backwardTorso.SetActive(mode == DirectionMode.Backward);
            upwardTorso.SetActive(mode == DirectionMode.Upward);
            downwardTorso.SetActive(mode == DirectionMode.Downward);
        }

        private void SwitchArm(DirectionMode mode)
        {
            forwardArm.SetActive(mode == DirectionMode.Forward);
            backwardArm.SetActive(mode == DirectionMode.Backward);
            upwardArm.SetActive(mode == DirectionMode.Upward);
            downwardArm.SetActive(mode == DirectionMode.Downward);
        }

        /// <summary>
        /// Both are given values in `Start` and rewritten on every fixed step by the pose switch in
        /// `UpdateShooting`. They hold the current pose's fire point and aim direction.
        /// </summary>
        private Vector3 armDirection;
        private Transform weaponContainer;

        /// <summary>
        /// `Atan2` gives -180 to 180, which is shifted into 0 to 360. Facing right with thresholds
        /// of 45, 135, 225 and 315, 100° gives Upward and 350° falls through to Forward, wrapping
        /// around 0°. Facing left with the same inverted values, 180° (aiming left) gives Forward
        /// and anything past the last threshold gives Backward. A zero direction yields 0°.
        /// </summary>
        public DirectionMode CalculateCustomDirectionMode(Vector2 direction)
        {
            var directionModeAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            if (directionModeAngle < 0)
            {
                directionModeAngle += 360;
            }

            if (mechaPhysics.HorizontalDirection < 0)
            {
                if (directionModeAngle <= invertedBackwardDirectionModeThresholdAngle)
                {
                    return DirectionMode.Backward;
                }
                if (directionModeAngle <= invertedUpwardDirectionModeThresholdAngle)
                {
                    return DirectionMode.Upward;
                }
                if (directionModeAngle <= invertedForwardDirectionModeThresholdAngle)
                {
                    return DirectionMode.Forward;
                }
                if (directionModeAngle <= invertedDownwardDirectionModeThresholdAngle)
                {
                    return DirectionMode.Downward;
                }
                return DirectionMode.Backward;
            }
            
            if (directionModeAngle <= forwardDirectionModeThresholdAngle)
            {
                return DirectionMode.Forward;
            }
            if (directionModeAngle <= upwardDirectionModeThresholdAngle)
            {
                return DirectionMode.Upward;
            }
            if (directionModeAngle <= backwardDirectionModeThresholdAngle)
            {
                return DirectionMode.Backward;
            }
            if (directionModeAngle <= downwardDirectionModeThresholdAngle)
            {
                return DirectionMode.Downward;
            }
            return DirectionMode.Forward;
        }

        /// <summary>
        /// Subscribed to `OnWeaponShot` in `Start`. It runs through the delegate the weapon
        /// received in `SwitchWeapon`.
        /// </summary>
        public void OnShot()
        {
            mechaAudioHandler.PlayGunShot();
        }
    }
}
