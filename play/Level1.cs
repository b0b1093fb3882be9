// The host's reading of the first level's two scene files: Level1_Managers (after the shared managers)
// and Level1 (geometry, the mecha, its camera, pools, a target, pickups and the HUD).
using System.Linq;
using Cinemachine;
using Melretec.EKP;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Play.MechaPrefab;
using static Play.SceneKit;

namespace Play
{
    public static class Level1
    {
        /// <summary>Pool keys of the projectiles' and pickups' effects.</summary>
        public const string BulletExplosionPool = "BulletExplosion", MissileExplosionPool = "MissileExplosion",
            PickupPool = "PickupVFX";

        /// <summary>Level1_Managers' own objects: the pool manager, the camera rig and the level's menus.</summary>
        public static void BuildManagers()
        {
            New<ObjectPoolerManager>("ObjectPoolerManager");
            Ui.Camera();
            Ui.LevelMenus(Ui.Canvas("Level1Music").transform);
            New<Timer>("LevelTimer").Set(("time", 300f), ("reversed", true));
            New<ScreenPrinter>("ScreenPrinter");
        }

        /// <summary>Level1: ground, the mecha with its camera and HUD, pools, a target crate and pickups.</summary>
        public static void Build()
        {
            // Static solids on Ground (positions are box centres): floor top y = 0 over x -30..60,
            // a left wall x -31..-30, a tall wall x 12..13 (left face at 12), a ledge x -12..-6 at y 2.5..3.
            Solid("Floor", new Vector2(15f, -0.5f), new Vector2(90f, 1f));
            Solid("LeftWall", new Vector2(-30.5f, 6f), new Vector2(1f, 12f));
            Solid("TallWall", new Vector2(12.5f, 6f), new Vector2(1f, 12f));
            Solid("Ledge", new Vector2(-9f, 2.75f), new Vector2(6f, 0.5f));

            var mecha = MechaPrefab.Build(Vector3.zero);
            var playerCamera = Ui.VirtualCamera("MechaVirtualCamera", null);
            playerCamera.Add<PlayerCameraHandler>().Set("followCamera", playerCamera);
            Trail(mecha);

            Pools();
            Crate(new Vector3(-20f, 0f));
            // Two drones past the tall wall, out of the mecha's sight at the start.
            CentryPrefab.Pools();
            CentryPrefab.Build("MeleeCentry", new Vector3(20f, 2.5f), gun: false);
            CentryPrefab.Build("GunCentry", new Vector3(28f, 3f), gun: true);
            Pickup("HeavyMachineGunAmmo", -3f, PowerUpType.Weapon, index: 2, ammo: 100);
            Pickup("MissilesAmmo", -4.5f, PowerUpType.Missiles, index: 0, ammo: 4);
            Pickup("ShieldPickup", -6f, PowerUpType.Shield, index: 0, ammo: 0);
            // The exit of Level2's door C, found by its DoorManager after the load.
            OnFootLevel.NewDoor("DoorA", -25f, Letter.A, Letter.None, 2, New<DoorManager>("Doors").transform);
            // The HUD lives here, not in Level1_Managers: its Start (and the overlay's) reads
            // MechaController.Instance, and the managers scene loads and starts frames before this one.
            Hud();
        }

        /// <summary>The turbo afterimages: a MechaTrail with its pooled renderers as children.</summary>
        private static void Trail(MechaController mecha)
        {
            var trail = New<MechaTrail>("MechaTrail").Set(("controller", mecha), ("trailOffset", 0f),
                ("baseSpriteRenderer", mecha.NewVisual.GetComponentInChildren<SpriteRenderer>(true)));
            for (int i = 0; i < 4; i++) New<SpriteRenderer>("Afterimage", trail.transform).gameObject.SetActive(false);
        }

        internal static void Solid(string name, Vector2 center, Vector2 size)
        {
            var box = New<BoxCollider2D>(name);
            box.gameObject.layer = LayerMask.NameToLayer("Ground");
            box.transform.position = center;
            box.size = size;
        }

        /// <summary>A dummy target: a hurt box on the enemy hurt-box layer (no damage handler compiles yet).</summary>
        private static void Crate(Vector3 position)
        {
            var crate = Sprite("Crate", null, position, 0);
            crate.gameObject.layer = LayerMask.NameToLayer("Enemy");
            var building = crate.gameObject.AddComponent<BuildingDestructible>()
                .Set("settings", Asset<BuildingSettings>("CrateSettings", ("flag", 101), ("maxHealth", 30),
                    ("damagePhasesSprites", new Sprite[] { null, null }), ("destroyedSprite", null)));
            crate.gameObject.AddComponent<BuildingDestructibleVisual>().Set(("building", building),
                ("hitParticles", crate.gameObject.AddComponent<ParticleSystem>()));
            // No owner, as its tooltip allows: the hurt box finds the crate's handler in its parent.
            var hurtBox = New<HurtBox>("HurtBox", crate.transform);
            hurtBox.gameObject.layer = LayerMask.NameToLayer("EnemyHurtBox");
            hurtBox.transform.localPosition = new Vector3(0f, 0.6f);
            Box(hurtBox.gameObject, new Vector2(1.2f, 1.2f), Vector2.zero).isTrigger = true;
        }

        private static void Pickup(string name, float x, PowerUpType type, int index, int ammo)
        {
            var pickup = New<Ammo>(name).Set(("pickTag", PickupPool), ("index", index), ("ammo", ammo), ("powerUpType", type));
            pickup.transform.position = new Vector3(x, 0.5f);
            Box(pickup.gameObject, new Vector2(0.8f, 0.8f), Vector2.zero).isTrigger = true;
        }

        /// <summary>
        /// The pooler and its prefabs, kept under an inactive container so they never wake themselves;
        /// the pool manager copies them (active) when the game scene has loaded.
        /// </summary>
        internal static void Pools()
        {
            var pooler = New<ObjectPooler>("ObjectPooler");
            var prefabs = new GameObject("Prefabs").transform;
            prefabs.SetParent(pooler.transform, false);
            prefabs.gameObject.SetActive(false);
            int ground = LayerMask.GetMask("Ground"), enemyHurtBox = LayerMask.GetMask("EnemyHurtBox");

            Pool Effect(string tag, int size) =>
                new Pool { tag = tag, prefab = Particles(tag, prefabs, false, playOnAwake: true).gameObject, size = size };
            Pool Projectile<T>(string tag, int size, int damage, string explosion, params (string, object)[] values) where T : Component
            {
                var projectile = New<T>(tag, prefabs);
                var rigidbody = projectile.Add<Rigidbody2D>();
                rigidbody.gravityScale = 0f;
                rigidbody.mass = 1f;
                rigidbody.constraints = RigidbodyConstraints2D.FreezeRotation;
                Box(projectile.gameObject, new Vector2(0.3f, 0.2f), Vector2.zero).isTrigger = true;
                projectile.Add<SpriteRenderer>();
                var hitBox = New<HitBox>("HitBox", projectile.transform)
                    .Set(("targetLayerMask", (LayerMask)enemyHurtBox), ("boxSize", new Vector2(0.4f, 0.4f)));
                projectile.Set(("groundLayer", (LayerMask)ground), ("damageAmount", damage), ("lifeTime", 2f),
                    ("explosionOffset", new Vector2(0.2f, 0f)), ("explosionPoolTag", explosion), ("hitBox", hitBox)).Set(values);
                return new Pool { tag = tag, prefab = projectile.gameObject, size = size };
            }

            var missile = Projectile<Missile>(MissilePool, 8, 20, MissileExplosionPool, ("speed", 12f), ("lifeTime", 3f),
                ("ExplosionEvent", FMODUnity.EventReference.Find("event:/Weapons/MissileExplosion")));
            missile.prefab.GetComponent<Missile>().Set("propulsionParticleSystem", Particles("Propulsion", missile.prefab.transform, true));
            pooler.Set("pools", new[]
            {
                Projectile<Bullet>(BulletPool, 20, 5, BulletExplosionPool),
                Projectile<Bullet>(HeavyBulletPool, 30, 3, BulletExplosionPool),
                missile,
                Effect(PlayerHitPool, 3), Effect(DustGroundPool, 6), Effect(BulletExplosionPool, 10),
                Effect(MissileExplosionPool, 8), Effect(PickupPool, 3),
            });
        }

        /// <summary>The HUD canvas: health and shield bars, ammo and missile counters, and the damage overlay.</summary>
        internal static void Hud()
        {
            var canvas = New<Canvas>("HUDCanvas");
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            var hud = Ui.Element<UIMechaHUD>("MechaHUD", canvas.transform);
            var shaker = hud.Add<Shaker>().Set(("amplitude", 8f), ("frequency", 2), ("smooth", true), ("duration", 0.3f),
                ("magnitude", 5f), ("smoothTime", 0.05f));
            var healthBar = Bar("HealthBar", hud.transform, Color.green);
            var colorGroup = healthBar.Add<UIColorGroup>().Set("targetColor", Color.red);
            var shieldBar = Bar("ShieldBar", hud.transform, Color.cyan);
            var recovery = Ui.Element<Image>("Recovery", shieldBar.transform);
            var (heavyMachineGun, heavyMachineGunText) = Counter("HeavyMachineGun", hud.transform);
            var (laser, laserText) = Counter("Laser", hud.transform);
            var (missiles, missilesText) = Counter("Missiles", hud.transform);
            hud.Set(("container", hud.transform), ("center", Ui.Element<RectTransform>("Center", hud.transform)),
                ("healthBar", healthBar), ("shieldBar", shieldBar), ("recoveryBarImage", recovery),
                ("heavyMachineGun", heavyMachineGun), ("heavyMachineGunTMP", heavyMachineGunText),
                ("laser", laser), ("laserTMP", laserText), ("missiles", missiles), ("missilesTMP", missilesText),
                ("maxDistance", 20f), ("smoothTime", 0.2f), ("velocityInfluence", 0.5f), ("shaker", shaker),
                ("interpolationTime", 0.4f), ("interpolationRate", 0.05f), ("colorGroup", colorGroup));

            var overlay = Ui.Element<Image>("DamageOverlay", canvas.transform);
            overlay.color = new Color(1f, 0f, 0f, 0f);
            overlay.Add<MechaDamageCanvasController>().Set(("image", overlay), ("healthThreshold", 0.3f));
        }

        /// <summary>A progress bar: its fill, and the trailing image that follows it down.</summary>
        private static UIProgressBar Bar(string name, Transform parent, Color color)
        {
            var bar = Ui.Element<UIProgressBar>(name, parent);
            var trail = Ui.Element<Image>("Trail", bar.transform);
            var fill = Ui.Element<Image>("Fill", bar.transform);
            fill.color = color;
            return bar.Set(("initialProgress", 1f), ("delayTime", 0.25f), ("progressBarImage", fill), ("delayedProgressBarImage", trail));
        }

        /// <summary>A counter shown only while it has something to count.</summary>
        private static (GameObject, TextMeshProUGUI) Counter(string name, Transform parent)
        {
            var counter = Ui.Element<RectTransform>(name, parent).gameObject;
            var text = Ui.Element<TextMeshProUGUI>("Count", counter.transform);
            text.text = "0";
            counter.SetActive(false);
            return (counter, text);
        }
    }
}
