/*
 * Checks the mecha's combat in Level1. Each test starts through NewGame, or through NextToCrate,
 * which then turns the mecha toward the crate. Input comes from mouse and keyboard control paths.
 * Hit calls HandleDamage directly instead of going through a hit box. The assertions read the
 * state machine, stats, HUD objects and the crate's health, which the tests expect to start at 30.
 */
using System.Linq;
using Stubs;
using UnityEngine;
using Xunit;
using static Melretec.EKP.Tests.Game;

namespace Melretec.EKP.Tests
{
    /// <summary>The mecha fights: jobs P6–P11 and W1–W3, in the first level.</summary>
    public class MechaCombatTests
    {
        /// <summary>
        /// Control paths used as the combat inputs.
        /// </summary>
        private const string Melee = "<Mouse>/rightButton", Shoot = "<Mouse>/leftButton", Guard = "<Keyboard>/q",
            Missiles = "<Keyboard>/e", Lock = "<Keyboard>/f";

        private static State StateOf(MechaController mecha) => mecha.StateMachine.CurrentState;
        private static BuildingDestructible Crate => Object.FindObjectOfType<BuildingDestructible>();

        /// <summary>Places the mecha beside the crate, facing it.</summary>
        private static MechaController NextToCrate()
        {
            var mecha = NewGame();
            // Lock is held during the 0.2 s of left input and released afterwards. The extra frame
            // lets the release register before the test acts.
            mecha.transform.position = new Vector3(-18.6f, 0);
            Engine.Press(Lock);
            Move(-1);
            Engine.RunFor(0.2f);
            Move(0);
            Engine.Release(Lock);
            Engine.Step();
            return mecha;
        }

        /// <summary>
        /// Without an attacker, the mecha's own transform is passed as the source of the hit.
        /// </summary>
        private static void Hit(MechaController mecha, int amount, DamageType type = DamageType.Melee, Transform attacker = null) =>
            mecha.HandleDamage(new AttackInfo { DamageAmount = amount, DamageType = type, Attacker = attacker ?? mecha.transform });

        [Fact]
        public void P6_W1_ThreePressesSwingAComboThatDamagesTheTarget()
        {
            var mecha = NextToCrate();
            var animator = mecha.NewVisual.GetComponent<Animator>();
            var combo = new int[3];
            for (int i = 0; i < 3; i++)
            {
                Tap(Melee);
                // The animator state is sampled right after each tap. Waiting for Idle between
                // presses shows that the combo still moves on from one swing to the next.
                combo[i] = animator.GetCurrentAnimatorStateInfo(0).shortNameHash;
                RunUntil(() => StateOf(mecha) == mecha.IdleState);
            }
            var clips = mecha.NewVisual.Clips;
            Assert.Equal(new[] { clips.MeleeGround1Hash, clips.MeleeGround2Hash, clips.MeleeGround3Hash }, combo);
            // Each swing hits the crate once, through its hurt box that has no owner.
            Assert.Equal(30 - 3 * mecha.NewSettings.WeakMeleeDamageAmount, Crate.Health);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void P6_HoldingMeleeHalfASecondThenReleasingStrikesStrong()
        {
            var mecha = NextToCrate();
            // The first swing's hit-stop holds the time scale at 0 for a moment of the hold.
            Engine.Press(Melee);
            Engine.RunFor(0.8f);
            Engine.Release(Melee);
            // After the release one frame is enough to enter the strong melee state. 0.2 s later
            // the crate has lost at least StrongMeleeDamageAmount.
            Engine.Step();
            Assert.Same(mecha.StrongMeleeState, StateOf(mecha));
            Engine.RunFor(0.2f);
            Assert.True(Crate.Health <= 30 - mecha.NewSettings.StrongMeleeDamageAmount);
        }

        [Fact]
        public void P7_GuardTakesHitsPushesBackBreaksAndRecovers()
        {
            var mecha = NewGame();
            var attacker = new GameObject("Attacker").transform;
            attacker.position = new Vector3(3, 1);
            Engine.Press(Guard);
            Engine.Step();
            Assert.Same(mecha.GuardState, StateOf(mecha));
            // The attacker stands to the right, so a guarded hit of 20 takes the shield from 50 to
            // 30, leaves health at 100 and pushes the mecha left of x -0.1.
            Hit(mecha, 20, attacker: attacker);
            Engine.RunFor(0.2f);
            Assert.Equal(30, mecha.Stats.CurrentShield);
            Assert.Equal(100, mecha.Stats.CurrentHealth);
            Assert.True(mecha.transform.position.x < -0.1f);

            // The shield recovers to full within its 5 s scale.
            Engine.RunFor(4f);
            Assert.Equal(50, mecha.Stats.CurrentShield);

            // A hit of 60 breaks the shield to 0 and ends the guard. Unlike the earlier 4 s
            // recovery, a broken shield stays at 0 for 6 s even with guard held.
            Hit(mecha, 60, attacker: attacker);
            Engine.RunFor(0.1f);
            Assert.Equal(0, mecha.Stats.CurrentShield);
            Assert.NotSame(mecha.GuardState, StateOf(mecha));
            Engine.RunFor(6f);
            Assert.Equal(0, mecha.Stats.CurrentShield);
            Engine.Release(Guard);

            // The shield pickup refills it.
            mecha.transform.position = new Vector3(-5.5f, 0);
            Engine.RunFor(0.2f);
            Assert.Equal(50, mecha.Stats.CurrentShield);
        }

        [Fact]
        public void P8_HitsHurtBlinkAndKillAndTheHudFollows()
        {
            var mecha = NewGame();
            Hit(mecha, 30);
            // A hit of 30 leaves 70 health, enters TakeDamage and sets the time scale to 0. Two
            // frames later a second hit does nothing, and once invulnerability has passed time
            // runs at 1 again.
            Assert.Equal(70, mecha.Stats.CurrentHealth);
            Assert.Same(mecha.TakeDamageState, StateOf(mecha));
            Assert.Equal(0f, Time.timeScale);
            Engine.Run(2);
            Hit(mecha, 30);
            Assert.Equal(70, mecha.Stats.CurrentHealth);
            Engine.RunFor(mecha.NewSettings.InvulnerabilityDuration + 0.3f);
            Assert.Equal(1f, Time.timeScale);

            // A hit of 100 kills: the mecha dies, its hurt box is deactivated and within a second
            // some HUD bar shows 0.
            Hit(mecha, 100);
            Assert.Same(mecha.DieState, StateOf(mecha));
            Assert.False(mecha.HurtBox.gameObject.activeSelf);
            Engine.RunFor(1f);
            Assert.Equal(0f, Object.FindObjectsOfType<UIProgressBar>().Min(b => b.Progress));
        }

        [Fact]
        public void P11_TheHudFollowsHitsAfterBeingReEnabledAndItsFlickersEndOnItsColours()
        {
            var mecha = NewGame();
            var hud = Object.FindObjectOfType<UIMechaHUD>();
            var healthBar = GameObject.Find("HealthBar");
            // The HUD is disabled for one frame and then enabled again before the hits, so it must
            // still react to them after being re-enabled.
            hud.gameObject.SetActive(false);
            Engine.Step();
            hud.gameObject.SetActive(true);
            Hit(mecha, 30);
            Engine.RunFor(0.2f);
            // Killed while the first flicker still runs.
            Hit(mecha, 1, DamageType.InstantDeath);
            Engine.RunFor(2f);
            Assert.Equal(0f, healthBar.GetComponent<UIProgressBar>().Progress);
            // The instant death lands 0.2 s into the first flicker. After it the health bar shows
            // 0 and its fill ends green.
            Assert.Equal(Color.green, healthBar.transform.Find("Fill").GetComponent<UnityEngine.UI.Image>().color);
        }

        [Fact]
        public void P8_InstantDeathPassesGuard()
        {
            var mecha = NewGame();
            Engine.Press(Guard);
            Engine.Step();
            // Instant-death damage kills even while guarding, leaving 0 health.
            Hit(mecha, 1, DamageType.InstantDeath);
            Assert.Same(mecha.DieState, StateOf(mecha));
            Assert.Equal(0, mecha.Stats.CurrentHealth);
        }

        [Fact]
        public void P9_W2_W3_HeldShotFiresPooledBulletsUntilTheAmmoRunsOut()
        {
            var mecha = NextToCrate();
            // Picking up weapon 2 selects it at once. Holding fire for 2 s uses up the ammo, and
            // the shooter falls back to weapon 1.
            mecha.Shooter.PickupWeapon(2, 10);
            Assert.Equal(2, mecha.Shooter.WeaponIndex);
            Engine.SetValue("<Mouse>/position", new Vector2(0, 540));
            Engine.Press(Shoot);
            Engine.RunFor(2f);
            Engine.Release(Shoot);
            Assert.Equal(1, mecha.Shooter.WeaponIndex);
            Assert.True(Crate.Health < 30);
            Assert.Contains(Audio.Paths, p => p == "event:/Mecha/Gun");
        }

        [Fact]
        public void P10_MissilesLockTargetsAndFireAVolleyOfFourOnRelease()
        {
            var mecha = NewGame();
            mecha.transform.position = new Vector3(-5, 0);
            Engine.RunFor(0.3f);
            // Standing at x -5 for 0.3 s brings the missile ammo to 4.
            Assert.Equal(4, mecha.MissilesLauncher.Ammo);
            mecha.transform.position = new Vector3(-14, 0);
            Engine.Step();
            // Holding the missile key for 0.3 s and releasing it enters ShootMissilesState. One
            // volley costs one ammo (4 → 3), the HUD shows "3", and four missiles exist 0.2 s
            // later.
            Engine.Press(Missiles);
            Engine.RunFor(0.3f);
            Engine.Release(Missiles);
            Engine.Step();
            Assert.Same(mecha.ShootMissilesState, StateOf(mecha));
            Assert.Equal(3, mecha.MissilesLauncher.Ammo);
            Assert.Equal("3", GameObject.Find("Missiles").GetComponentInChildren<TMPro.TMP_Text>().text);
            Engine.RunFor(0.2f);
            Assert.Equal(4, Object.FindObjectsOfType<Missile>().Length);
            Engine.RunFor(3f);
            Assert.True(Crate.Health < 30);
        }
    }
}
