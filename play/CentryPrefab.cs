// The host's reading of the Centry drone prefab: the flying drone with its brain, settings, clips,
// hit and hurt boxes, and either a melee strike or a gun; and the pool of its bullets.
using System.Linq;
using Melretec.EKP;
using Pathfinding;
using UnityEngine;
using static Play.MechaPrefab;
using static Play.SceneKit;

namespace Play
{
    /// <summary>
    /// Builds Centry drones and the pool of their bullets. A gun drone's bulletPoolTag and the
    /// bullet pool's tag are the same constant, and that is the only link between a gun drone and
    /// the bullets Pools creates. Level1 calls Pools before its two Build calls.
    /// </summary>
    public static class CentryPrefab
    {
        /// <summary>
        /// The tag Pools gives its bullet pool and the bulletPoolTag every gun drone gets. The
        /// bullet prefab is also named with it.
        /// </summary>
        public const string EnemyBulletPool = "EnemyBullet";

        /// <summary>A drone at a position; with a gun it attacks from range, else it strikes in melee as a chaser or in place.</summary>
        public static CentryController Build(string name, Vector3 position, bool gun, MeleeBehaviour melee = MeleeBehaviour.Chaser)
        {
            var drone = New<CentryController>(name);
            drone.transform.position = position;
            drone.gameObject.layer = LayerMask.NameToLayer("Enemy");
            // Zero gravity and frozen rotation let the drone hover and stay upright while
            // pathfinding and knockback push it around.
            var body = drone.Add<Rigidbody2D>();
            body.gravityScale = 0f;
            body.constraints = RigidbodyConstraints2D.FreezeRotation;
            // The physics box sits on its own child on the drone's Enemy layer. This keeps it
            // apart from the hurt box, which sits on EnemyHurtBox.
            var bodyObject = new GameObject("BodyCollider") { layer = drone.gameObject.layer };
            bodyObject.transform.SetParent(drone.transform, false);
            var collider = Box(bodyObject, new Vector2(1f, 1f), Vector2.zero);
            // The ground mask is set on CentryPhysics at the end of Build, after the brain has
            // been added.
            var physics = drone.Add<CentryPhysics>().Set(("rigidbody", body), ("collider", collider), ("controller", drone));
            // The pathfinding destination setter and path follower are added here with their
            // default values.
            drone.Add<AIDestinationSetter>();
            drone.Add<AIPath>();

            // Both masks are kept as ints and cast to LayerMask wherever a field takes one.
            int ground = LayerMask.GetMask("Ground"), playerHurtBox = LayerMask.GetMask("PlayerHurtBox");
            // The health of 30 matches the asset's maxHealth below. The melee behaviour comes from
            // the caller, and its default is Chaser.
            var settings = drone.Add<CentrySettings>().Set(("health", 30), ("hitStopDuration", 0.25f), ("knockbackDuration", 0.25f),
                ("knockbackDisplacement", 2f), ("rangeAttackRate", 3), ("rangeAttackRateTime", 0.4f),
                ("rangeAttackAnticipationDuration", 0.4f), ("obstacleLayer", (LayerMask)ground),
                ("idleSpeed", new FloatRange(0.5f, 1f)), ("idleHorizontalAmplitude", 1f), ("idleVerticalAmplitude", 0.3f),
                ("awareDuration", 0.4f), ("meleeBehaviour", melee), ("isMeleeAttackDirectionAllAround", false),
                ("meleeDamage", 10), ("meleeDuration", 0.3f), ("meleeDisplacement", 4f), ("meleeAnticipationDuration", 0.4f),
                ("chaseSpeed", new FloatRange(3f, 4f)), ("stunDuration", 1f));
            // The stats read the same settings component that the drone later gets as newSettings.
            var stats = drone.Add<CentryStats>().Set("newSettings", settings);
            // Idle and chase take the shared 0.4 value, while death and deathByCut take their own
            // 1.
            var clips = Clips<CentryClips>("CentryClips", 0.4f, new[] { "idle", "chase" }, ("death", 1f), ("deathByCut", 1f));
            // The drone gets this asset as "settings" and the audio handler gets it as
            // "entitySettings". The component above is passed separately as newSettings.
            var asset = Asset<CentrySettingsScriptableObject>("CentrySettings", ("clips", clips), ("maxHealth", 30),
                ("entityAudioEvents", AudioEvents<CentryAudioEvents>("CentryAudioEvents", "event:/Centry")));

            var center = Point("Center", drone.transform, Vector3.zero);
            // The animator, sprite, particles and trail sit under this Visual child rather than on
            // the drone's root.
            var visualObject = new GameObject("Visual");
            visualObject.transform.SetParent(drone.transform, false);
            var animator = visualObject.AddComponent<Animator>();
            // The animator controller is built from the same clips object that the visual
            // receives.
            animator.runtimeAnimatorController = Controller(clips);
            var sprite = Sprite("Body", visualObject.transform, Vector3.zero, 0);
            var fireOneShot = Particles("FireOneShot", visualObject.transform, false);
            fireOneShot.Add<ParticleSystemRenderer>();
            // The visual spawns from Level1's pools: MissileExplosion for its explosion and
            // BulletExplosion for hits. This means a scene with drones also needs Level1.Pools.
            var visual = visualObject.AddComponent<CentryVisual>().Set(("animator", animator), ("clips", clips),
                ("meleeAnticipationParticleSystem", Particles("MeleeAnticipation", visualObject.transform, false)),
                ("fireOneShotParticleSystem", fireOneShot),
                ("explosionPoolTag", Level1.MissileExplosionPool), ("hitPoolTag", Level1.BulletExplosionPool));
            // There are three afterimages at sorting order -1, one below the body at 0, and they
            // fade over 0.2 seconds.
            visual.Set("spritesTrail", New<SpritesTrail>("Trail", visualObject.transform).Set(("baseSpriteRenderer", sprite),
                ("flipReference", visualObject.transform), ("rotationReference", sprite.transform), ("fadeDuration", 0.2f),
                ("fade", true), ("offset", Vector2.zero),
                ("spriteRenderers", Enumerable.Range(0, 3).Select(i => Sprite("Afterimage" + i, visualObject.transform, Vector3.zero, -1)).ToArray())));

            // The hit box targets the player's hurt boxes and uses radius 0.8 instead of a box
            // size.
            var hitBox = New<HitBox>("HitBox", drone.transform).Set(("targetLayerMask", (LayerMask)playerHurtBox), ("shape", 1), ("radius", 0.8f));
            var hurtBox = New<HurtBox>("HurtBox", drone.transform).Set(("owner", drone.gameObject), ("hasAttraction", true),
                ("canBounceOnIt", true));
            // EnemyHurtBox is the layer that the hit boxes of Level1's bullets and missiles
            // target. Its trigger box is the same 1 by 1 size as the body collider.
            hurtBox.gameObject.layer = LayerMask.NameToLayer("EnemyHurtBox");
            Box(hurtBox.gameObject, new Vector2(1f, 1f), Vector2.zero).isTrigger = true;
            // A melee drone keeps this null, and the drone is given null as its weapon.
            Weapon weapon = null;
            if (gun)
            {
                var droneGun = New<Gun>("Gun", drone.transform);
                // The gun's rate time of 0.4 matches rangeAttackRateTime in the settings. Its
                // trigger point is 0.5 units ahead of the gun.
                weapon = droneGun.Set(("isOneShot", true), ("rateTime", 0.4f), ("speed", 12f), ("infinity", true),
                    ("fireParticleSystem", Particles("FireParticles", droneGun.transform, false)),
                    ("triggerPoint", Point("TriggerPoint", droneGun.transform, new Vector3(0.5f, 0f))),
                    ("bulletPoolTag", EnemyBulletPool), ("offset", 0.05f));
            }

            // The same visual is given twice, as visual and as newVisual.
            drone.Set(("center", center), ("settings", asset), ("stats", stats), ("hitBox", hitBox), ("hurtBox", hurtBox),
                ("visual", visual), ("audioHandler", drone.Add<CentryAudioHandler>().Set("entitySettings", asset)),
                ("bodyCollider", collider), ("weapon", weapon), ("newSettings", settings), ("newVisual", visual));
            // The gun flag chooses a single attack kind. For example, gun = true enables range
            // attacks within 6 and disables melee, and gun = false enables melee within 2.5. Both
            // distances are inside the aware distance of 7.
            drone.Add<EnemyBrain>().Set(("controller", drone), ("obstaclesLayerMask", (LayerMask)ground), ("awareDistance", 7f),
                ("minAttackDelay", 0.2f), ("maxAttackDelay", 0.5f), ("isRangeAttackEnabled", gun), ("rangeAttackDistance", 6f),
                ("isMeleeAttackEnabled", !gun), ("meleeAttackDistance", 2.5f), ("movementCooldownAfterAttack", 0.6f));
            physics.Set("groundMask", (LayerMask)ground);
            return drone;
        }

        /// <summary>The pooler of the drones' bullets, which hit the mecha.</summary>
        public static void Pools()
        {
            // The bullet prefab sits under an inactive container, as in Level1.Pools, so the
            // template itself never runs.
            var pooler = New<ObjectPooler>("EnemyObjectPooler");
            var prefabs = new GameObject("Prefabs").transform;
            prefabs.SetParent(pooler.transform, false);
            prefabs.gameObject.SetActive(false);
            var bullet = New<Bullet>(EnemyBulletPool, prefabs);
            var body = bullet.Add<Rigidbody2D>();
            body.gravityScale = 0f;
            body.constraints = RigidbodyConstraints2D.FreezeRotation;
            // The trigger body is 0.3 by 0.2. The hit box is larger, 0.4 square, and looks for the
            // player's hurt boxes.
            Box(bullet.gameObject, new Vector2(0.3f, 0.2f), Vector2.zero).isTrigger = true;
            var hitBox = New<HitBox>("HitBox", bullet.transform).Set(("targetLayerMask", (LayerMask)LayerMask.GetMask("PlayerHurtBox")),
                ("boxSize", new Vector2(0.4f, 0.4f)));
            // Each bullet deals 5 damage, lasts 2 seconds and spawns Level1's BulletExplosion
            // effect.
            bullet.Set(("groundLayer", (LayerMask)LayerMask.GetMask("Ground")), ("damageAmount", 5), ("lifeTime", 2f),
                ("explosionPoolTag", Level1.BulletExplosionPool), ("hitBox", hitBox));
            // The pool holds ten bullets, shared by every gun drone in the scene.
            pooler.Set("pools", new[] { new Pool { tag = EnemyBulletPool, prefab = bullet.gameObject, size = 10 } });
        }
    }
}
