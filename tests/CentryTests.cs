/*
 * Covers the centry drones past the first level's tall wall. Each fact starts a new game, takes a
 * drone by its scene object name, then moves the mecha or the drone and runs simulated time.
 * Damage goes in through HandleDamage with an AttackInfo. The asserts check the drone's state
 * machine, its weapon and the mecha's health.
 */
using Play;
using Stubs;
using UnityEngine;
using Xunit;
using static Melretec.EKP.Tests.Game;

namespace Melretec.EKP.Tests
{
    /// <summary>Centry drones: jobs C1–C4, past the first level's tall wall.</summary>
    public class CentryTests
    {
        private static CentryController Drone(string name) => GameObject.Find(name).GetComponent<CentryController>();
        private static State StateOf(CentryController drone) => drone.StateMachine.CurrentState;

        [Fact]
        public void C1_C2_ADroneNoticesTheMechaChasesAndStrikes()
        {
            var mecha = NewGame();
            var drone = Drone("MeleeCentry");
            Assert.Same(drone.IdleState, StateOf(drone));
            // It woke parked, asking its animator for the stand-by clip by its hash.
            Assert.True(drone.GetComponentInChildren<Animator>().GetBool(Animator.StringToHash("StandBy")));
            // The tall wall hides the mecha from a drone close behind it.
            drone.transform.position = new Vector3(14.5f, 2.5f);
            mecha.transform.position = new Vector3(10f, 0f);
            Engine.RunFor(0.5f);
            // At x 10 the mecha is behind the wall for the drone at 14.5, so it stays idle; at x
            // 15 the mecha is past the wall and is seen.
            Assert.Same(drone.IdleState, StateOf(drone));
            mecha.transform.position = new Vector3(15f, 0f);
            // The drone goes from aware to chase to melee anticipation, then lands a hit and
            // enters cooldown.
            Assert.True(RunUntil(() => StateOf(drone) == drone.AwareState, 1f));
            Assert.True(RunUntil(() => StateOf(drone) == drone.ChaseState, 2f));
            Assert.True(RunUntil(() => StateOf(drone) == drone.MeleeAnticipationState, 3f));
            Assert.True(RunUntil(() => mecha.Stats.CurrentHealth < 100, 2f));
            Assert.True(RunUntil(() => StateOf(drone) == drone.CooldownState, 2f));
            var cooldownStart = Time.time;
            Assert.True(RunUntil(() => StateOf(drone) != drone.CooldownState, 2f));
            // The cooldown must last between 0.55 and 0.7 s of simulated time.
            Assert.InRange(Time.time - cooldownStart, 0.55f, 0.7f);

            // A melee hit during the anticipation stuns the drone.
            Assert.True(RunUntil(() => StateOf(drone) == drone.MeleeAnticipationState, 3f));
            // A melee hit from the mecha, arriving during the anticipation, stuns the drone in the
            // same call.
            drone.HandleDamage(new AttackInfo { Attacker = mecha.transform, DamageAmount = 5, DamageType = DamageType.Melee });
            Assert.Same(drone.StunState, StateOf(drone));

            // A kamikaze's strike that hit but was cut short leaves its next strike, at nothing, whole.
            drone.Brain.Set("isKamikaze", true);
            // The first strike starts on the mecha's centre so it connects. Then 0.05 s in, a
            // melee hit interrupts it.
            drone.transform.position = mecha.Center;
            drone.StateMachine.ChangeState(drone.MeleeAnimationState);
            Engine.RunFor(0.05f);
            drone.HandleDamage(new AttackInfo { Attacker = mecha.transform, DamageAmount = 5, DamageType = DamageType.Melee });
            // The second strike starts 5 above the mecha's centre, where it hits nothing, and 0.3
            // s later it must still be running.
            drone.transform.position = mecha.Center + new Vector2(0f, 5f);
            drone.StateMachine.ChangeState(drone.MeleeAnimationState);
            Engine.RunFor(0.3f);
            Assert.Same(drone.MeleeAnimationState, StateOf(drone));

            // A drone that comes in sight of the mecha notices it at once.
            CentryController spawned = null;
            // The new drone is built 3 to the right of the mecha and 2 above it, without a gun,
            // and must reach ChaseState within a second.
            Engine.Build(() => spawned = CentryPrefab.Build("SpawnedCentry", mecha.transform.position + new Vector3(3f, 2f), gun: false));
            Assert.True(RunUntil(() => StateOf(spawned) == spawned.ChaseState, 1f));
        }

        [Fact]
        public void C3_TheGunDroneShootsTheMecha()
        {
            var mecha = NewGame();
            var drone = Drone("GunCentry");
            mecha.transform.position = new Vector3(24f, 0f);
            // Moving the mecha to x 24 brings it in range of the gun drone.
            Assert.True(RunUntil(() => StateOf(drone) == drone.RangeAttackState, 4f));
            Assert.True(RunUntil(() => mecha.Stats.CurrentHealth < 100, 3f));
            Assert.True(RunUntil(() => StateOf(drone) != drone.RangeAttackState, 3f));
            // When the attack ends, the weapon is off.
            Assert.False(drone.Weapon.IsActive);

            // A hit in the middle of an attack ends it.
            Assert.True(RunUntil(() => StateOf(drone) == drone.RangeAttackState, 4f));
            drone.HandleDamage(new AttackInfo { DamageAmount = 5, DamageType = DamageType.Bullet, HitDirection = Vector2.right });
            Assert.Same(drone.KnockbackState, StateOf(drone));
            Assert.False(drone.Weapon.IsActive);

            // A continuous gun, which only the attack stops, stops too when a hit ends the attack.
            drone.Weapon.Set("isOneShot", false);
            Assert.True(RunUntil(() => StateOf(drone) == drone.RangeAttackState, 4f));
            drone.HandleDamage(new AttackInfo { DamageAmount = 5, DamageType = DamageType.Bullet, HitDirection = Vector2.right });
            Assert.False(drone.Weapon.IsActive);
        }

        [Fact]
        public void C4_HitsKnockBackAndThreeSwingsKillTheDrone()
        {
            var mecha = NewGame();
            var drone = Drone("MeleeCentry");
            // One 10-point melee hit, reused for every swing, pushing to the right.
            var hit = new AttackInfo { Attacker = mecha.transform, DamageAmount = 10, DamageType = DamageType.Melee, HitDirection = Vector2.right };
            drone.HandleDamage(hit);
            Assert.Same(drone.KnockbackState, StateOf(drone));
            drone.HandleDamage(new AttackInfo { DamageAmount = 1, DamageType = DamageType.Bullet });
            // A bullet hit during knockback puts the drone into hit-stop.
            Assert.Same(drone.HitStopState, StateOf(drone));
            drone.HandleDamage(hit);
            drone.HandleDamage(hit);
            // Three swings and one bullet, 31 in all, kill the drone, while the first 11 did not,
            // so its health lies between 12 and 31.
            Assert.Same(drone.DieState, StateOf(drone));
            Assert.False(drone.HurtBox.gameObject.activeSelf);
            // A melee kill plays the cut death clip, checked by comparing its hash with the
            // animator's current short name hash.
            Assert.Equal(drone.NewVisual.Clips.DeathByCutHash, drone.NewVisual.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash);
            // A destroyed Unity object compares as false, so this waits for the drone to be
            // removed within two seconds.
            Assert.True(RunUntil(() => !drone, 2f));
        }

        [Fact]
        public void ADroneKilledUnawareStaysDeadWhenTheMechaComesNear()
        {
            var mecha = NewGame();
            var drone = Drone("GunCentry");
            // Fifty bullet damage kills the drone before the mecha is anywhere near it.
            drone.HandleDamage(new AttackInfo { DamageAmount = 50, DamageType = DamageType.Bullet });
            mecha.transform.position = new Vector3(25f, 0f);
            Engine.RunFor(0.5f);
            // Half a second with the mecha at x 25 does not bring the dead drone back out of
            // DieState.
            Assert.Same(drone.DieState, StateOf(drone));
            Assert.True(RunUntil(() => !drone, 2f));
        }
    }
}
