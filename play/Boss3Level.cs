// The host's reading of the boss level's two scene files: Boss3Level_Managers (after the shared managers)
// and Boss3Level (the arena, the mecha and its HUD, the boss with its saws and drills, their pools, the
// intro and end dialogues with the dialogue box, the level's music and the off-screen hazard arrows).
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using Melretec.EKP;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using static FMODUnity.EventReference;
using static Play.MechaPrefab;
using static Play.SceneKit;

namespace Play
{
    public static class Boss3Level
    {
        /// <summary>Pool keys the boss's code spawns: its literal keys and the hit key set on the boss and the saws.</summary>
        public const string ShinePool = "CommonAnticipationShine", ExplosionPool = "CentryExplosion", EnemyHitPool = "EnemyHit";

        /// <summary>Boss3Level_Managers' own objects: the pool manager and the arena's camera.</summary>
        public static void BuildManagers()
        {
            New<ObjectPoolerManager>("ObjectPoolerManager");
            Ui.Camera();
            // The arena's framing: the view spans x 3.67..46.33 and y -2..22 (at the virtual camera's place).
            Camera.main.orthographicSize = 12f;
        }

        /// <summary>Boss3Level: the arena, the mecha, the boss, its saws and six drills, pools, dialogues, music, arrows and the HUD.</summary>
        public static void Build()
        {
            // Static solids on Ground: floor top y = 0 over x -2..52, walls with inner faces at x 1 and 49,
            // a little beyond the view's sides, so a saw or a drill can go off screen.
            Level1.Solid("Floor", new Vector2(25f, -0.5f), new Vector2(54f, 1f));
            Level1.Solid("LeftWall", new Vector2(0f, 12f), new Vector2(2f, 24f));
            Level1.Solid("RightWall", new Vector2(50f, 12f), new Vector2(2f, 24f));

            MechaPrefab.Build(new Vector3(12f, 0f));
            Ui.VirtualCamera("ArenaVirtualCamera", null).transform.position = new Vector3(25f, 10f, -10f);
            Level1.Pools();
            Pools();

            var audio = New<BossLevelAudioHandler>("BossLevelAudioHandler")
                .Set(("Alarm", Find("event:/Music/Boss3Alarm")), ("Music", Find("event:/Music/Boss3")));
            var saws = Enumerable.Range(1, 2).Select(i => Saw("Saw" + i)).ToList();
            var drills = Enumerable.Range(1, 6).Select(i => Drill("Drill" + i)).ToList();
            var boss = Boss(new Vector3(36f, 2f), audio, saws, drills);
            // The intro's end starts the fight (the NPC's onDialogueEnd event, wired in the scene).
            ((DialogueNpc)boss.Get("startDialogueNpc")).OnDialogueEnd += boss.StartBattle;

            // The canvas with the dialogue box; the scene starts silent, the boss's handler plays its music.
            var canvas = Ui.Canvas("Boss3Level");
            Object.FindObjectOfType<SceneAudioManager>().Set("playMode", 0); // StartSilent
            Dialogues.BuildUi(canvas.transform);
            Ui.LevelMenus(canvas.transform);
            Arrows(saws.Select(s => s.SpriteRenderer.gameObject).Concat(drills.Select(d => d.SpriteRenderer.gameObject)).ToList());
            Level1.Hud();
        }

        /// <summary>The boss: its mirrored visual holding the saw in hand, drill hatches, dash hit box, hurt box and trail.</summary>
        private static Boss3Controller Boss(Vector3 position, BossLevelAudioHandler audio, List<Boss3Saw> saws, List<Boss3Drill> drills)
        {
            var boss = New<Boss3Controller>("Boss3");
            boss.gameObject.layer = LayerMask.NameToLayer("Enemy");
            boss.transform.position = position;
            var t = boss.transform;

            var animator = New<Animator>("Visual", t);
            animator.Play("Boss3@Idle");
            var v = animator.transform;
            var body = Sprite("Body", v, new Vector3(0f, 2.5f), 0);
            var flash = Sprite("DamageFlash", v, new Vector3(0f, 2.5f), 1);
            flash.color = Color.clear;
            var sawRight = Sprite("SawRightAnimation", v, new Vector3(2.5f, 2.5f), 2, active: false);
            var sawLeft = Sprite("SawLeftAnimation", v, new Vector3(2.5f, 2.5f), -1);

            var dashHitBox = New<HitBox>("DashHitBox", t)
                .Set(("targetLayerMask", (LayerMask)LayerMask.GetMask("PlayerHurtBox")), ("boxSize", new Vector2(3f, 4f)));
            dashHitBox.transform.localPosition = new Vector3(0f, 2f);
            var hurtBox = New<HurtBox>("HurtBox", t).Set("owner", boss.gameObject);
            hurtBox.gameObject.layer = LayerMask.NameToLayer("EnemyHurtBox");
            Box(hurtBox.gameObject, new Vector2(3f, 5f), new Vector2(0f, 2.5f)).isTrigger = true;
            var trail = New<SpritesTrail>("DashTrail", t).Set(("baseSpriteRenderer", body), ("flipReference", v),
                ("rotationReference", body.transform), ("fadeDuration", 0.2f), ("fade", true), ("offset", Vector2.zero));
            trail.Set("spriteRenderers", Enumerable.Range(0, 4).Select(i => Sprite("Afterimage" + i, trail.transform, Vector3.zero, -2)).ToArray());

            boss.Set(("levelAudioHandler", audio), ("dashHitBox", dashHitBox), ("spritesTrail", trail),
                ("enemyHitPoolTag", EnemyHitPool), ("health", 50),
                ("startDialogueNpc", Npc("Boss3StartNpc", DialoguePlayMode.GameplayMode, "boss3_intro")),
                ("endDialogueNpc", Npc("Boss3EndNpc", DialoguePlayMode.WaitForPlayer, "boss3_end")),
                ("gameStateSetter", New<GameStateSetter>("GameStateSetter")),
                ("dyingParticleSystem", Particles("DyingParticles", t, loop: true)),
                ("attractionPoint", Point("AttractionPoint", v, new Vector3(2.5f, 2.5f))),
                ("drillPoint1", Point("DrillPoint1", t, new Vector3(-1.5f, 5.5f))),
                ("drillPoint2", Point("DrillPoint2", t, new Vector3(1.5f, 5.5f))),
                ("anticpacionVFXPoint", Point("AnticipationVFXPoint", v, new Vector3(2.5f, 3.5f))),
                ("battleCryDuration", 1f), ("anticipationDuration", 0.5f), ("throwDuration", 0.5f),
                ("sawRightAnimation", sawRight.transform), ("sawLeftAnimation", sawLeft.transform),
                ("saws", saws), ("drills", drills), ("impulseSource", boss.Add<CinemachineImpulseSource>()),
                ("spriteDamage", flash), ("spriteReference", body), ("animator", animator));
            foreach (var e in new[] { "invulnerabilityHit", "damage", "shineAnticipation", "battleCry", "forceShield", "dash" })
                boss.Set(e + "FmodEvent", Find("event:/Boss3/" + char.ToUpper(e[0]) + e.Substring(1)));
            return boss;
        }

        /// <summary>A thrown saw: a dynamic round body on Enemy with its sprite, hit box and hurt box.</summary>
        private static Boss3Saw Saw(string name)
        {
            var saw = New<Boss3Saw>(name);
            saw.gameObject.layer = LayerMask.NameToLayer("Enemy");
            var t = saw.transform;
            var rigidbody = saw.Add<Rigidbody2D>();
            rigidbody.gravityScale = 2f;
            var collider = saw.Add<CircleCollider2D>();
            collider.radius = 0.75f;
            var flash = Sprite("DamageFlash", t, Vector3.zero, 6);
            flash.color = Color.clear;
            var hitBox = New<HitBox>("HitBox", t)
                .Set(("targetLayerMask", (LayerMask)LayerMask.GetMask("PlayerHurtBox")), ("boxSize", new Vector2(1.8f, 1.8f)));
            var hurtBox = New<HurtBox>("HurtBox", t).Set("owner", saw.gameObject);
            hurtBox.gameObject.layer = LayerMask.NameToLayer("EnemyHurtBox");
            Box(hurtBox.gameObject, new Vector2(1.6f, 1.6f), Vector2.zero).isTrigger = true;
            return saw.Set(("dustGroundPoolTag", DustGroundPool), ("playerHitPoolTag", PlayerHitPool), ("enemyHitPoolTag", EnemyHitPool),
                ("health", 20), ("rb", rigidbody), ("physicsCollider", collider), ("spriteRenderer", Sprite("Sprite", t, Vector3.zero, 5)),
                ("spriteDamage", flash), ("fmodEvent", Find("event:/Boss3/SawImpact")), ("destroyedEvent", Find("event:/Boss3/SawDestroyed")),
                ("damageFmodEvent", Find("event:/Boss3/SawDamage")), ("groundLayer", (LayerMask)LayerMask.GetMask("Ground")),
                ("jumpHeight", 2f), ("maxSpeed", 7.5f), ("hitbox", hitBox), ("hurtBox", hurtBox),
                ("impulseSource", saw.Add<CinemachineImpulseSource>()));
        }

        /// <summary>A drill: a small body on Enemy that flies along its facing, with its sprite, trail and hit box.</summary>
        private static Boss3Drill Drill(string name)
        {
            var drill = New<Boss3Drill>(name);
            drill.gameObject.layer = LayerMask.NameToLayer("Enemy");
            var t = drill.transform;
            var rigidbody = drill.Add<Rigidbody2D>();
            rigidbody.gravityScale = 0f;
            var collider = Box(drill.gameObject, new Vector2(0.4f, 0.4f), Vector2.zero);
            var sprite = Sprite("Sprite", t, Vector3.zero, 5);
            var trail = New<SpritesTrail>("Trail", t).Set(("baseSpriteRenderer", sprite), ("flipReference", t),
                ("rotationReference", t), ("fadeDuration", 0.15f), ("fade", true), ("offset", Vector2.zero));
            trail.Set("spriteRenderers", Enumerable.Range(0, 4).Select(i => Sprite("Afterimage" + i, trail.transform, Vector3.zero, 4)).ToArray());
            var hitBox = New<HitBox>("HitBox", t)
                .Set(("targetLayerMask", (LayerMask)LayerMask.GetMask("PlayerHurtBox")), ("boxSize", new Vector2(1.2f, 1.2f)));
            return drill.Set(("rb", rigidbody), ("physicsCollider", collider), ("animator", drill.Add<Animator>()),
                ("spriteRenderer", sprite), ("spritesTrail", trail), ("hitbox", hitBox),
                ("impulseSource", drill.Add<CinemachineImpulseSource>()),
                ("ExplosionEvent", Find("event:/Boss3/DrillExplosion")), ("AnticipationEvent", Find("event:/Boss3/DrillAnticipation")));
        }

        /// <summary>An NPC whose dialogue is one line of the boss (text in the Boss3 string table).</summary>
        private static DialogueNpc Npc(string name, DialoguePlayMode playMode, string key)
        {
            var speaker = Asset<DialogueSpeaker>("Boss3", ("nameReference", new LocalizedString("Boss3", "boss3")),
                ("color", new Color(1f, 0.3f, 0.2f)), ("neutralSprite", UnityEngine.Sprite.Create("Boss3Neutral")));
            var line = Asset<DialogueSimpleNode>(key, ("speaker", speaker), ("textReference", new LocalizedString("Boss3", key)),
                ("side", DialogueSide.Right), ("emotion", DialogueEmotion.Neutral));
            return New<DialogueNpc>(name).Set(("playMode", playMode),
                ("dialogues", new[] { Asset<Dialogue>(name + "Dialogue", ("nodes", new List<DialogueNode> { line })) }));
        }

        /// <summary>
        /// The boss's pooler: the shine, explosion and hit effects and the power-ups a destroyed saw drops, under
        /// an inactive container as Level1's (the mecha's own pools come from Level1.Pools).
        /// </summary>
        private static void Pools()
        {
            var pooler = New<ObjectPooler>("Boss3Pooler");
            var prefabs = new GameObject("Prefabs").transform;
            prefabs.SetParent(pooler.transform, false);
            prefabs.gameObject.SetActive(false);

            Pool Effect(string tag, int size) =>
                new Pool { tag = tag, prefab = Particles(tag, prefabs, false, playOnAwake: true).gameObject, size = size };
            Pool PowerUp(string tag, PowerUpType type, int index, int ammo)
            {
                var pickup = New<Ammo>(tag, prefabs).Set(("pickTag", Level1.PickupPool), ("index", index), ("ammo", ammo), ("powerUpType", type));
                var rigidbody = pickup.Add<Rigidbody2D>();
                rigidbody.mass = 6f;
                rigidbody.constraints = RigidbodyConstraints2D.FreezeRotation;
                Box(pickup.gameObject, new Vector2(0.6f, 0.6f), Vector2.zero);
                Box(pickup.gameObject, new Vector2(0.8f, 0.8f), Vector2.zero).isTrigger = true;
                return new Pool { tag = tag, prefab = pickup.gameObject, size = 2 };
            }

            pooler.Set("pools", new[]
            {
                Effect(ShinePool, 4), Effect(ExplosionPool, 8), Effect(EnemyHitPool, 6),
                PowerUp("HeavyMachineGun", PowerUpType.Weapon, 2, 100), PowerUp("Laser", PowerUpType.Weapon, 3, 100),
                PowerUp("Missiles", PowerUpType.Missiles, 0, 4), PowerUp("Shield", PowerUpType.Shield, 0, 0),
            });
        }

        /// <summary>The hazard arrows: one hidden arrow a target on a full-HD canvas.</summary>
        private static void Arrows(List<GameObject> targets)
        {
            var canvas = Ui.Element<Canvas>("HazardCanvas", null);
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            var rect = (RectTransform)canvas.transform;
            rect.sizeDelta = new Vector2(1920f, 1080f);
            var arrows = targets.Select((_, i) =>
            {
                var arrow = Ui.Element<Image>("HazardArrow" + i, canvas.transform);
                arrow.gameObject.SetActive(false);
                return (RectTransform)arrow.transform;
            }).ToList();
            canvas.Add<HazardOffscreenController>().Set(("targets", targets), ("indicators", arrows),
                ("canvasRectTransform", rect), ("visualOffset", 50f), ("targetPositionOffset", 50f));
        }
    }
}
