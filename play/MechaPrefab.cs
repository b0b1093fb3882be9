// The host's reading of the mecha prefab: the player's object tree with the values its prefab and
// its assets (settings, clips, audio events) would give it.
using System.Linq;
using Cinemachine;
using Melretec.EKP;
using UnityEngine;
using UnityEngine.Rendering;
using static Play.SceneKit;

namespace Play
{
    /// <summary>
    /// Builds the player mecha as one runtime object tree. The root, on the Player layer, carries
    /// the physics, settings, stats, input and audio components. A Visual child holds the sprites,
    /// particles, damage blink and hit box, and further children hold the hurt box, the dash field
    /// of view, the shooter and the missile launcher. Tune fills MechaSettings first, because the
    /// rigidbody's gravity and the settings asset's values are read from it, and CopyMatchingFields
    /// then copies matching fields into that asset. Each component is wired by writing its named
    /// fields through Set, and the controller is wired last, once every part it points to exists.
    /// Box, Sprite, Point and Particles are public helpers that make colliders, blank renderers,
    /// empty transforms and particle systems that wait to be played.
    /// </summary>
    public static class MechaPrefab
    {
        /// <summary>Pool keys the mecha's code spawns (Level1's ObjectPooler holds them).</summary>
        public const string PlayerHitPool = "PlayerHit", DustGroundPool = "DustGround", MissilePool = "Missile",
            BulletPool = "Bullet", HeavyBulletPool = "HeavyBullet";

        /// <summary>The mecha at position (its feet), layer Player.</summary>
        public static MechaController Build(Vector3 position)
        {
            // GetMask gives bit masks (1 << layer index), used for layer-mask fields; NameToLayer
            // below gives the plain index that a GameObject's layer takes, so the two kinds of
            // value are not interchangeable.
            int ground = LayerMask.GetMask("Ground"), enemyHurtBox = LayerMask.GetMask("EnemyHurtBox");
            var root = new GameObject("Mecha") { layer = LayerMask.NameToLayer("Player") };
            root.transform.position = position;
            var t = root.transform;

            // Settings are added and tuned before anything reads them: the rigidbody reads
            // GravityScale just below and the settings asset reads Health and other values later;
            // if Tune ran after those reads, they would see unset fields.
            var settings = root.AddComponent<MechaSettings>();
            Tune(settings, ground, enemyHurtBox);
            var rigidbody = root.AddComponent<Rigidbody2D>();
            // GravityScale is 3 from Tune, so the body falls at 3 × -9.81 ≈ -29.4 units/s².
            rigidbody.gravityScale = settings.GravityScale;
            rigidbody.mass = 1f;
            rigidbody.constraints = RigidbodyConstraints2D.FreezeRotation;
            // The offset of 1 puts the 2-unit box's bottom at the root's position, so the body
            // spans y 0 to 2 above the feet.
            var body = Box(root, new Vector2(1.2f, 2f), new Vector2(0f, 1f));
            // The dodge box covers only the lower half (y 0 to 1); it starts disabled, and the
            // controller receives both boxes as bodyCollider and bodyDodgeCollider.
            var dodgeBody = Box(root, new Vector2(1.2f, 1f), new Vector2(0f, 0.5f));
            dodgeBody.enabled = false;

            // Added with no fields set so physics, the shooter and the launcher can be handed a
            // reference to it; its own fields are filled at the end of Build.
            var controller = root.AddComponent<MechaController>();
            // Set takes (field name, value) pairs; the int mask is cast to LayerMask so the value
            // matches the field's type.
            var physics = root.AddComponent<MechaPhysics>().Set(
                ("rigidbody", rigidbody), ("collider", body), ("controller", controller), ("newSettings", settings),
                ("groundMask", (LayerMask)ground), ("fallTimeAudioParameter", "FallTime"));
            var stats = root.AddComponent<MechaStats>().Set("newSettings", settings);
            var input = root.AddComponent<MechaInput>().Set(
                ("deadZone", 0.2f), ("dequeueTime", 0.2f), ("shieldParryTime", 0.2f),
                ("abilities", Asset<MechaAbilities>("MechaAbilities")));
            root.AddComponent<InputMecha>().Set("enabledInStates", GameState.Gameplay);
            var impulse = root.AddComponent<CinemachineImpulseSource>();

            // One call yields both the clips asset and, through the out parameter, the animator
            // controller built from the same clips, which the Visual's Animator receives further
            // down.
            var clips = Clips(out var animatorController);
            // The explicit values come from the tuned settings, so both hold the same numbers, for
            // example maxHealth 100, meleeDamageAmount 10 (the weak melee value) and
            // wallSlideMaxSpeed 2.
            var entitySettings = Asset<MechaSettingsScriptableObject>("MechaSettings",
                ("maxHealth", settings.Health), ("invulnerabilityTime", settings.InvulnerabilityDuration), ("mass", 1f),
                ("clips", clips), ("meleeDamageAmount", settings.WeakMeleeDamageAmount),
                ("guardKnockBackDeceleration", settings.GuardKnockBackDecelerationDuration),
                ("wallSlideMaxSpeed", settings.WallSlideSpeed), ("meleeAttractionForceMultiplier", 1f),
                ("entityAudioEvents", AudioEvents<MechaAudioEvents>("MechaAudioEvents", "event:/Mecha")));
            // Runs after the explicit values above, so any asset field whose name and type match a
            // MechaSettings field ends up with the settings' value, overwriting anything set for
            // it in the Asset call.
            CopyMatchingFields(settings, entitySettings);
            // The audio handler is given the asset only after the copy, so the asset is already
            // complete when it gets it.
            var audio = root.AddComponent<MechaAudioHandler>().Set(
                ("entitySettings", entitySettings), ("meleeParameter", "MeleeCombo"),
                ("actionTimeParameter", "ActionTime"), ("jumpCountParameter", "JumpCount"));

            // Center sits at y 1, the middle of the 2-unit body, and is handed to the controller
            // as its center.
            var center = new GameObject("Center").transform;
            center.SetParent(t, false);
            center.localPosition = new Vector3(0f, 1f);

            // Visual: flipped by its scale, so everything facing-dependent lives under it.
            var visualObject = new GameObject("Visual");
            // SetParent with false keeps the local position at zero, so the Visual's origin is the
            // feet, like the root's.
            visualObject.transform.SetParent(t, false);
            var v = visualObject.transform;
            var animator = visualObject.AddComponent<Animator>();
            animator.runtimeAnimatorController = animatorController;
            var sortingGroup = visualObject.AddComponent<SortingGroup>();
            // Sorting orders inside the sorting group: body 0, torsos 1, arms 2, shield 3, blink
            // and damage overlays 4 and 5, so each overlay draws above the piece it copies.
            var bodySprite = Sprite("Body", v, new Vector3(0f, 1f), 0);
            // The order Forward, Upward, Backward, Downward fixes the indices used later:
            // torsos[0..3] map to the Torso1 to Torso4 references and to the shooter's torso
            // fields, and only index 0 starts active.
            var torsos = new[] { "Forward", "Upward", "Backward", "Downward" }
                .Select((d, i) => Sprite("Torso" + d, v, new Vector3(0f, 1.4f), 1, active: i == 0)).ToArray();
            var arms = new[] { "Forward", "Upward", "Backward", "Downward" }
                .Select((d, i) => Sprite("Arm" + d, v, new Vector3(0.1f, 1.3f), 2, active: i == 0)).ToArray();
            // Each fire point sits 0.9 beyond its arm's origin, except index 2 (the Backward arm),
            // which gets -0.9 so its muzzle lies on the arm's far side.
            var firePoints = arms.Select((a, i) => Point("FirePoint", a.transform, new Vector3(i == 2 ? -0.9f : 0.9f, 0f))).ToArray();
            var shield = Sprite("Shield", v, new Vector3(0.3f, 1f), 3);
            // The blink and damage renderers are separate sprites placed exactly over the body (y
            // 1) and torso (y 1.4), so they overlay the pieces they stand for.
            var blinkBody = Sprite("BlinkBody", v, new Vector3(0f, 1f), 4);
            var blinkTorso = Sprite("BlinkTorso", v, new Vector3(0f, 1.4f), 5);
            var damageBody = Sprite("DamageBody", v, new Vector3(0f, 1f), 4);
            var damageTorso = Sprite("DamageTorso", v, new Vector3(0f, 1.4f), 5);

            // Each bool is the loop flag: looping systems play until stopped, the others run one
            // short 0.3 s cycle.
            var particles = visualObject.AddComponent<MechaParticles>().Set(
                ("aimFloatParticles", Particles("AimFloatParticles", v, true)),
                ("dashParticles", Particles("DashParticles", v, false)),
                ("landParticles", Particles("LandParticles", v, false)),
                ("takeDamageParticles", Particles("TakeDamageParticles", v, false)),
                ("wallClimbParticles", Particles("WallClimbParticles", v, true)),
                ("wallSlideParticles", Particles("WallSlideParticles", v, true)));
            // The Visual gets the blink overlays as its spriteRenderer and torsoSpriteRenderer,
            // and the plain body and four torsos as references.
            var visual = visualObject.AddComponent<MechaVisual>().Set(
                ("animator", animator), ("sortingGroup", sortingGroup), ("spriteRenderer", blinkBody),
                ("torsoSpriteRenderer", blinkTorso), ("spriteRendererReference", bodySprite),
                ("spriteRendererTorso1Reference", torsos[0]), ("spriteRendererTorso2Reference", torsos[1]),
                ("spriteRendererTorso3Reference", torsos[2]), ("spriteRendererTorso4Reference", torsos[3]),
                ("shield", shield), ("clips", clips), ("particles", particles),
                ("meleeChargeParticleSystem", Particles("MeleeChargeParticles", v, true)),
                ("shieldParticleSystem", Particles("ShieldParticles", v, false)),
                ("spritesTrail", Trail("DashTrail", v, bodySprite, 0.15f)),
                ("dodgeSpritesTrail", Trail("DodgeTrail", v, bodySprite, 0.2f)),
                ("spriteTransform", bodySprite.transform),
                ("dustTrailParticles", Particles("DustTrailParticles", v, false)),
                ("dustGroundPoolTag", DustGroundPool));
            // The damage overlays are set to copy their sprites from the body and torso
            // references, with two colours, white and red, both at alpha 0.8, and a 0.1 s blink
            // duration.
            var damageHandler = visualObject.AddComponent<MechaDamageHandler>().Set(
                ("spriteRenderer", damageBody), ("spriteRendererReference", bodySprite), ("copySpritesFromReference", true),
                ("colorA", new Color(1f, 1f, 1f, 0.8f)), ("colorB", new Color(1f, 0f, 0f, 0.8f)), ("blinkDuration", 0.1f),
                ("torsoSpriteRenderer", damageTorso), ("spriteRendererTorso1Reference", torsos[0]),
                ("spriteRendererTorso2Reference", torsos[1]), ("spriteRendererTorso3Reference", torsos[2]),
                ("spriteRendererTorso4Reference", torsos[3]));
            // Melee and dash hit box, ahead of the body (box shape is the default).
            var hitBox = New<HitBox>("HitBox", v).Set(("targetLayerMask", (LayerMask)enemyHurtBox), ("boxSize", new Vector2(1.8f, 1.8f)));
            // With a 1.8 box centred 1.1 ahead and 1 up, the hit box covers local x 0.2 to 2.0 and
            // y 0.1 to 1.9, so it starts just past the body's centre line; being under the Visual,
            // it mirrors when the Visual flips.
            hitBox.transform.localPosition = new Vector3(1.1f, 1f);

            // The hurt box hangs from the root, not the Visual, so flipping does not move it.
            var hurtBox = New<HurtBox>("HurtBox", t).Set("owner", root);
            // It gets its own PlayerHurtBox layer instead of the root's Player layer.
            hurtBox.gameObject.layer = LayerMask.NameToLayer("PlayerHurtBox");
            // The trigger copies the body's size and offset, so the area that takes damage is the
            // same 1.2 × 2 box from the feet up.
            Box(hurtBox.gameObject, body.size, body.offset).isTrigger = true;

            // Placed at y 1, the same height as Center.
            var fieldOfView = New<FieldOfView>("DashFieldOfView", t);
            fieldOfView.transform.localPosition = new Vector3(0f, 1f);

            // The shooter gets the same torso, arm and fire-point arrays as the Visual, so the
            // objects it switches are the ones being drawn.
            var shooter = Shooter(t, controller, physics, input, audio, animator, torsos, arms, firePoints, ground, enemyHurtBox);
            var launcher = New<MechaMissilesLauncher>("MissilesLauncher", t);
            // The launcher and its four target indicators sit 1.5 above the feet.
            launcher.transform.localPosition = new Vector3(0f, 1.5f);
            // The indicators start inactive, at sorting order 10, parented to the launcher.
            launcher.Set(("missilePoolTag", MissilePool), ("input", input), ("mechaController", controller),
                ("missilesTargetLayerMask", (LayerMask)enemyHurtBox), ("missilesObstaclesLayerMask", (LayerMask)ground),
                ("targetIndicators", Enumerable.Range(0, 4)
                    .Select(i => Sprite("TargetIndicator" + i, launcher.transform, Vector3.zero, 10, active: false).transform).ToArray()));

            // Wired last because it refers to nearly every part built above, including both
            // settings objects and both colliders.
            controller.Set(
                ("center", center), ("settings", entitySettings), ("stats", stats), ("audioHandler", audio),
                ("hitBox", hitBox), ("hurtBox", hurtBox), ("damageHandler", damageHandler), ("visual", visual),
                ("input", input), ("impulseSource", impulse), ("dashFieldOfView", fieldOfView),
                ("newSettings", settings), ("newVisual", visual), ("bodyCollider", body), ("bodyDodgeCollider", dodgeBody),
                ("shooter", shooter), ("missilesLauncher", launcher), ("playerHitPoolKey", PlayerHitPool));
            return controller;
        }

        /// <summary>The mecha's tuning (MechaSettings), for gravity -9.81 × gravityScale.</summary>
        private static void Tune(MechaSettings settings, LayerMask ground, LayerMask enemyHurtBox) => settings.Set(
            ("health", 100), ("invulnerabilityDuration", 1f), ("shield", 50),
            // Ground sensing: three rays down from 0.9 above the feet, ±0.5 apart; the centre one
            // (1.5 × 0.9) reaches 0.45 below the feet, more than one physics step at the fall cap
            // (0.42), so Jump (which checks the ground only while vy < 0) finds it before contact.
            ("groundLayer", ground), ("coyoteTime", 0.1f), ("groundHorizontalOffset", 0.5f),
            ("groundRaycastDistance", 0.9f), ("groundedGraceTime", 0.05f),
            // Ceiling: rays up from the top of the 2-unit body, behind, ahead and at the centre.
            ("ceilingLayer", ground), ("ceilingOriginBackwardOffset", 0.4f), ("ceilingOriginForwardOffset", 0.4f),
            ("ceilingOriginVerticalOffset", 2f), ("ceilingRaycastDistance", 0.2f), ("ceilingHorizontalOffset", 0f),
            ("acceleration", 40f), ("deceleration", 60f), ("decelerationMultiplier", 0.5f),
            ("maxSpeed", 8f), ("turboSpeed", 12f),
            ("landTimeToReadInput", 0.1f), ("landTimeToWalk", 0.15f),
            ("walkTimeToBrake", 0.3f), ("walkTimeToShoot", 0.1f), ("walkBrakeThresholdTime", 0.3f),
            ("dashDamageAmount", 15), ("weakMeleeDamageAmount", 10), ("strongMeleeDamageAmount", 30),
            // A lower bound on vy (clamped as is), so negative.
            ("meleeMaxFallSpeed", -4f), ("meleeMaxComboCount", (ushort)3), ("meleeTimeToCheckDirection", 0.1f),
            // Longer than the command buffer's 0.2 s, so the press that started a swing is gone by then.
            ("meleeInterruptionTime", 0.25f), ("meleeAttractionDuration", 0.15f), ("meleeCooldownTime", 0.6f),
            ("ultimateAnticipationTimeToAllowDirection", 0.2f),
            ("guardKnockBackDecelerationDuration", 0.3f), ("guardKnockBackForce", 6f),
            // Air jump only after the 0.2 s buffer dropped the press that started the jump.
            ("jumpMinVerticalVelocity", 2f), ("jumpTimeToAirJump", 0.25f), ("jumpTimeToCheckGroundAndWall", 0.1f),
            ("jumpTimeToMelee", 0.1f), ("takeDamageVerticalSpeedMultiplier", 0.5f),
            ("gravityScale", 3f), ("jumpHeight", 3f), ("maxJumps", (ushort)1),
            // MaxFallSpeed reads -|value|; written negative as it is meant.
            ("maxFallSpeed", -20f), ("aimMaxFallSpeed", -6f), ("aimFallSpeedPercentage", 0.3f),
            ("aimHorizontalAirSpeedPercentage", 0.6f),
            ("dodgeCooldownTime", 0.5f), ("dodgeDisplacement", 4f), ("dodgeTimeToCheckDirection", 0.05f),
            ("dashTime", 0.25f), ("dashMinTime", 0.1f), ("dashDisplacement", 5f), ("dashViewAngle", 60f),
            ("dashObstacleLayer", ground), ("dashTargetLayer", enemyHurtBox), ("dashCooldownTime", 0.5f),
            ("dashBounceHeight", 2f), ("dashBounceDisplacement", 2f), ("dashBounceMinTime", 0.15f),
            // Walls: two rays ahead at 0.5 and 1.5 above the feet, 0.2 beyond the body's side.
            ("wallLayer", ground), ("wallClimbSpeed", 3f), ("wallSlideSpeed", 2f), ("wallClimbMinTime", 0.2f),
            ("wallJumpMinDisplacement", 1.5f), ("wallRaycastDistance", 0.8f), ("wallUpperOriginOffset", 1.5f),
            ("wallLowerOriginOffset", 0.5f), ("minWallAngle", 80f), ("wallJumpTimeToCheckWall", 0.15f),
            ("wallJumpTimeToJump", 0.25f), ("wallJumpTimeToMelee", 0.1f));

        /// <summary>The settings asset holds the same values under the same names (and a few others set by hand).</summary>
        private static void CopyMatchingFields(MechaSettings from, MechaSettingsScriptableObject to)
        {
            // NonPublic is included so private serialized fields are read and written too.
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            // Walks from the asset's runtime type up through each base class, stopping before
            // ScriptableObject; DeclaredOnly makes each level list only its own fields, so no
            // field is visited twice.
            for (var type = to.GetType(); type != typeof(ScriptableObject); type = type.BaseType)
            foreach (var field in type.GetFields(flags | System.Reflection.BindingFlags.DeclaredOnly))
            {
                // The source is looked up by the same name on MechaSettings; when no such field
                // exists, GetField returns null and the field is skipped.
                var source = typeof(MechaSettings).GetField(field.Name, flags);
                // Types must match exactly, with no conversion: an int field and a float field of
                // the same name are left alone. Reference values end up shared between the two
                // objects.
                if (source is not null && source.FieldType == field.FieldType) field.SetValue(to, source.GetValue(from));
            }
        }

        /// <summary>The clips asset, baked, and the animator controller holding its clips.</summary>
        private static MechaClips Clips(out RuntimeAnimatorController controller)
        {
            var clips = SceneKit.Clips<MechaClips>("MechaClips", 0.4f,
                new[] { "idle", "walk", "fall", "wallSlide", "wallClimb" },
                ("brake", 0.3f), ("dashBounce", 0.5f), ("dashDown", 0.25f), ("dashDownForward", 0.25f),
                ("dashForward", 0.25f), ("dashUp", 0.25f), ("dashUpForward", 0.25f), ("die", 2.375f),
                ("dodgeGround", 0.6f), ("dodgeGroundCarWheel", 0.6f), ("dodgeAir", 0.5f), ("fall", 0.4f),
                ("guard", 0.3f), ("airGuard", 0.3f), ("idle", 1f), ("jumpGround", 0.4f), ("jumpAir", 0.4f),
                ("land", 0.35f), ("shootMissiles", 0.4f), ("strongMelee", 0.5f), ("meleeAir1", 0.35f),
                ("meleeAir2", 0.35f), ("meleeAir3", 0.45f), ("meleeAirDown", 0.41f), ("meleeAirUp", 0.41f),
                ("meleeGround1", 0.26f), ("meleeGround2", 0.35f), ("meleeGround3", 0.46f), ("parry", 0.4f),
                ("takeDamageGround", 0.4f), ("takeDamageAir", 0.4f), ("turnaround", 0.2f),
                ("ultimateAnticipation", 0.4f), ("ultimate", 0.6f), ("wallClimb", 0.5f), ("walk", 0.8f),
                ("startWalk", 0.2f), ("wallJump", 0.4f), ("wallSlide", 0.5f));
            // The controller is built from the same clips object that is returned, so the animator
            // and the clips asset refer to the same clips.
            controller = Controller(clips);
            return clips;
        }

        /// <summary>The shooter with its pivot, cursor and three weapons (a gun, a heavy machine gun and a laser).</summary>
        private static MechaShooter Shooter(Transform parent, MechaController controller, MechaPhysics physics, MechaInput input,
            MechaAudioHandler audio, Animator animator, SpriteRenderer[] torsos, SpriteRenderer[] arms, Transform[] firePoints,
            LayerMask ground, LayerMask enemyHurtBox)
        {
            var shooter = New<MechaShooter>("Shooter", parent);
            var s = shooter.transform;
            // The two guns differ only in their numbers and pool key: the gun has rateTime 0.2,
            // speed 20 and infinity true, the heavy machine gun 0.08, 25 and false, and each
            // spawns from its own pool key.
            var gun = Gun("Gun", s, BulletPool, rateTime: 0.2f, speed: 20f, infinity: true, offset: 0.05f);
            var heavyMachineGun = Gun("HeavyMachineGun", s, HeavyBulletPool, rateTime: 0.08f, speed: 25f, infinity: false, offset: 0.3f);
            var laser = New<LaserWeapon>("Laser", s);
            // The LineRenderer is added before Set so it can be passed in as the laser's
            // lineRenderer.
            var line = laser.Add<LineRenderer>();
            // EventReference.Find resolves the FMOD event by its path.
            laser.Set(("fmodEvent", FMODUnity.EventReference.Find("event:/Weapons/Laser")), ("maxDistance", 30f),
                ("rayWidth", 0.15f), ("rateTime", 0.1f), ("infinity", false), ("damage", 3),
                // Ground stops the beam, hurt boxes take its damage.
                ("targetLayerMask", (LayerMask)(ground | enemyHurtBox)),
                ("originEmissionVFX", Particles("OriginEmission", laser.transform, true)),
                ("contactVFX", Particles("Contact", laser.transform, true)),
                ("triggerPoint", Point("TriggerPoint", laser.transform, new Vector3(0.5f, 0f))),
                ("lineRenderer", line), ("color1", Color.cyan), ("color2", Color.white));

            // The pivot hangs from the root, at y 1.3, the height at which the arms are placed
            // under the Visual.
            var pivot = Point("ShootPivot", parent, new Vector3(0f, 1.3f));
            // The cursor is a sprite under the shooter at sorting order 10; only its GameObject is
            // stored.
            var cursor = Sprite("Cursor", s, Vector3.zero, 10).gameObject;
            // Each threshold closes a 90° quadrant: forward up to 45, upward 45 to 135, backward
            // 135 to 225, downward 225 to 315. In the inverted set forward and backward trade
            // places, so facing left, an aim at 180° falls in 135 to 225, the inverted forward
            // quadrant.
            return shooter.Set(
                ("weapon1", gun), ("weapon2", heavyMachineGun), ("weapon3", laser), ("mechaAudioHandler", audio),
                ("mechaPhysics", physics), ("input", input), ("mechaController", controller), ("animator", animator),
                ("shootPivot", pivot), ("cursor", cursor),
                ("forwardTorso", torsos[0].gameObject), ("upwardTorso", torsos[1].gameObject),
                ("backwardTorso", torsos[2].gameObject), ("downwardTorso", torsos[3].gameObject),
                ("forwardArm", arms[0].gameObject), ("upwardArm", arms[1].gameObject),
                ("backwardArm", arms[2].gameObject), ("downwardArm", arms[3].gameObject),
                ("forwardFirePoint", firePoints[0]), ("upwardFirePoint", firePoints[1]),
                ("backwardFirePoint", firePoints[2]), ("downwardFirePoint", firePoints[3]),
                ("dropWeaponParticleSystem", Particles("DropWeaponParticles", s, false)),
                ("shootAnimationLayerId", 1),
                // Quadrants centred on the axes, counterclockwise from +x (facing left: mirrored).
                ("forwardDirectionModeThresholdAngle", 45f), ("upwardDirectionModeThresholdAngle", 135f),
                ("backwardDirectionModeThresholdAngle", 225f), ("downwardDirectionModeThresholdAngle", 315f),
                ("invertedBackwardDirectionModeThresholdAngle", 45f), ("invertedUpwardDirectionModeThresholdAngle", 135f),
                ("invertedForwardDirectionModeThresholdAngle", 225f), ("invertedDownwardDirectionModeThresholdAngle", 315f));
        }

        /// <summary>
        /// Both guns are set as not one-shot, with their trigger point 0.4 ahead of the gun's own
        /// origin.
        /// </summary>
        private static Gun Gun(string name, Transform parent, string pool, float rateTime, float speed, bool infinity, float offset)
        {
            var gun = New<Gun>(name, parent);
            return gun.Set(("isOneShot", false), ("rateTime", rateTime), ("speed", speed), ("infinity", infinity),
                ("fireParticleSystem", Particles("FireParticles", gun.transform, false)),
                ("triggerPoint", Point("TriggerPoint", gun.transform, new Vector3(0.4f, 0f))),
                ("bulletPoolTag", pool), ("offset", offset));
        }

        /// <summary>An afterimage trail of the body sprite with four pooled renderers.</summary>
        private static SpritesTrail Trail(string name, Transform visual, SpriteRenderer body, float fadeDuration)
        {
            // The four afterimages sit at sorting order -1, below the body's 0; flipReference is
            // the Visual, so the trail follows its flip, and rotationReference is the body sprite.
            var trail = New<SpritesTrail>(name, visual);
            return trail.Set(("baseSpriteRenderer", body), ("flipReference", visual), ("rotationReference", body.transform),
                ("fadeDuration", fadeDuration), ("fade", true), ("offset", Vector2.zero),
                ("spriteRenderers", Enumerable.Range(0, 4).Select(i => Sprite("Afterimage" + i, trail.transform, Vector3.zero, -1)).ToArray()));
        }

        /// <summary>A box collider on the object.</summary>
        public static BoxCollider2D Box(GameObject owner, Vector2 size, Vector2 offset)
        {
            // It adds a new collider on each call, so the root ends up with two boxes, body and
            // dodge.
            var box = owner.AddComponent<BoxCollider2D>();
            box.size = size;
            box.offset = offset;
            return box;
        }

        /// <summary>A blank sprite renderer (placeholder art) at a local position.</summary>
        public static SpriteRenderer Sprite(string name, Transform parent, Vector3 localPosition, int order, bool active = true)
        {
            // No sprite is assigned, so the renderer draws nothing until it gets one; active false
            // is used for the torsos, arms and indicators that start hidden.
            var renderer = New<SpriteRenderer>(name, parent);
            renderer.transform.localPosition = localPosition;
            renderer.sortingOrder = order;
            renderer.gameObject.SetActive(active);
            return renderer;
        }

        /// <summary>An empty transform at a local position.</summary>
        public static Transform Point(string name, Transform parent, Vector3 localPosition)
        {
            // Parenting with false keeps the given local position relative to the parent.
            var point = new GameObject(name).transform;
            point.SetParent(parent, false);
            point.localPosition = localPosition;
            return point;
        }

        /// <summary>A particle system that plays when told (loop: until stopped; else a short one-shot).</summary>
        public static ParticleSystem Particles(string name, Transform parent, bool loop, float duration = 0.3f, bool playOnAwake = false)
        {
            // The main module is a struct that writes through to the system, so setting fields on
            // this local changes the system itself.
            var system = New<ParticleSystem>(name, parent);
            var main = system.main;
            main.loop = loop;
            main.duration = duration;
            // Start lifetime equals the duration, so a particle emitted at the start of a one-shot
            // cycle lasts exactly as long as the cycle: 0.3 s by default.
            main.startLifetime = duration;
            main.playOnAwake = playOnAwake;
            return system;
        }
    }
}
