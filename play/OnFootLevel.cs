// The host's scene files of the on-foot level (the Level2 game scene): Ian, the follower, an NPC,
// a dropped item, a slope, background stairs, one-way platforms, an elevator, doors and camera
// zones, with the values the scenes would give them. Ground is y 0, from the wall at x -10 to x 46:
//   x -8 door C (to the mecha's Level1, door A)   x -5 door A (to door B)   x -2 follower   x 0 Ian
//   x 3 dropped item   x 6-10 slope up to a ledge at y 1 (x 10-12)   x 16-20 background stairs up
//   to a one-way stair top at y 4 (x 16-24)   x 26-30 one-way platform at y 1.2
//   x 33-35 elevator between y 0 and 4   x 38 door B (to door A)   x 40-44 NPC and waypoints
using FMODUnity;
using Melretec;
using Melretec.EKP;
using Pathfinding;
using Stubs;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Play.SceneKit;

namespace Play
{
    /// <summary>
    /// Builds the on-foot level in code: Ian and the follower, static geometry, doors, a UI canvas
    /// with dialogue and menus, dialogue triggers, a pickup, an elevator, camera zones and an NPC.
    /// Build fixes the order. Ian comes first because the camera zones follow his transform, and
    /// the canvas comes before the item and elevator because their UI panels are parented to it.
    /// BuildManagers is separate and adds only Ian's input and the camera rig. Layers are looked up
    /// by name as indices, and Mask turns them into bit masks for mask fields. Components are wired
    /// by writing their named fields through Set, and reflection supplies values of nested
    /// non-public types (door target types, flag events).
    /// </summary>
    public static class OnFootLevel
    {
        /// <summary>
        /// The value given to the follower controller's followingFlag field.
        /// </summary>
        public const int FollowingFlag = 20;

        /// <summary>The level's physics layers, by their names in the project's tag manager.</summary>
        public static int Ground => LayerMask.NameToLayer("Ground");
        /// <summary>
        /// These return layer indices, not masks; NameToLayer runs again on every read, and Mask
        /// turns the indices into masks where a LayerMask is needed.
        /// </summary>
        public static int Platform => LayerMask.NameToLayer("Platform");
        public static int Stairs => LayerMask.NameToLayer("Stairs");
        public static int StairTop => LayerMask.NameToLayer("StairTop");

        /// <summary>Level2_Managers' own objects (after the shared managers): Ian's input and the camera rig.</summary>
        public static void BuildManagers()
        {
            // InputIan sits on its own object and is enabled only in the Gameplay state.
            New<InputIan>("InputIan").Set("enabledInStates", GameState.Gameplay);
            Ui.Camera();
        }

        public static void Build()
        {
            // Ian is kept because BuildCameras needs his transform for the virtual cameras to
            // follow.
            var ian = BuildIan(new Vector2(0, 0));
            BuildFollower(new Vector2(-2, 0));
            BuildWorld();
            BuildDoors();
            // The canvas is built before dialogue UI, menus, the item dialog and the elevator
            // panel, since each is parented to it.
            var canvas = Ui.Canvas("Level2Music").transform;
            Dialogues.BuildUi(canvas);
            Ui.LevelMenus(canvas, withGameOver: false);
            BuildDialogueTriggers();
            BuildItem(new Vector2(3, 0), canvas);
            // x 34 centres the 2-wide cabin on 33 to 35.
            BuildElevator(34, canvas);
            BuildCameras(ian.transform);
            // The NPC stands at x 42, with waypoints 2 either side.
            BuildNpc(42);
        }

        #region Ian and the follower

        private static IanController BuildIan(Vector2 position)
        {
            var clips = Asset<IanAnimationClips>("IanClips");
            // Each tuple is (the asset's field name as it stands, the clip's name, its length);
            // field names keep the asset's own casing.
            var all = new[]
            {
                ("idleRight", "IdleRight", 1f), ("IdleLeft", "IdleLeft", 1f), ("TurnRight", "TurnRight", 0.2f),
                ("TurnLeft", "TurnLeft", 0.2f), ("WalkRight", "WalkRight", 0.8f), ("WalkLeft", "WalkLeft", 0.8f),
                ("StairsUp", "StairsUp", 0.6f), ("StairsDown", "StairsDown", 0.6f), ("JumpRight", "JumpRight", 0.5f),
                ("JumpLeft", "JumpLeft", 0.5f), ("landLeft", "LandLeft", 0.2f), ("landRight", "LandRight", 0.2f),
                ("TurnAroundRight", "TurnAroundRight", 0.3f), ("TurnAroundLeft", "TurnAroundLeft", 0.3f),
            };
            var animationClips = new AnimationClip[all.Length];
            for (int i = 0; i < all.Length; i++)
                clips.Set(all[i].Item1, animationClips[i] = AnimationClip.Create(all[i].Item2, all[i].Item3));
            // Sent once, after every clip field is set, so it sees the complete asset.
            Engine.SendMessage(clips, "OnValidate");

            var events = Asset<IanAudioEvents>("IanAudioEvents",
                ("Walk", EventReference.Find("event:/Ian/Walk")), ("Jump", EventReference.Find("event:/Ian/Jump")),
                ("Land", EventReference.Find("event:/Ian/Land")), ("TurnAround", EventReference.Find("event:/Ian/TurnAround")));
            // groundLayer includes Platform and StairTop, so one-way surfaces count as ground;
            // platformLayer is those two, and slopeTopMask only StairTop.
            var settings = Asset<IanSettings>("IanSettings",
                ("maxHealth", 1), ("acceleration", 20f), ("deceleration", 30f), ("maxSpeed", 4f), ("maxFallSpeed", -15f),
                ("gravityScale", 3f), ("mass", 1f), ("onSlopeOffset", 0.05f), ("onSlopeThreshold", 0.4f),
                ("slopeRaycastLenght", 1.5f), ("groundLayer", Mask(Ground, Platform, StairTop)), ("entityAudioEvents", events),
                ("jumpHeight", 1.5f), ("coyoteTime", 0.1f), ("centerGroundRaycastDistance", 1.2f),
                ("sidesGroundRaycastDistance", 1.2f), ("groundRaycastHorizontalOffset", 0.3f),
                ("fallingThroughPlatformTime", 0.3f), ("fallDownForce", 3f), ("slopeTopMask", Mask(StairTop)),
                ("platformLayer", Mask(Platform, StairTop)), ("wallLayer", Mask(Ground)), ("wallRaycastDistance", 0.5f),
                ("wallMinAngle", 60f), ("animationClips", clips), ("interactionRadius", 1.5f),
                ("turnAroundVelocityThreshold", 2f), ("idleVelocityThreshold", 0.1f), ("jumpTimeToCheckGroundAndWall", 0.1f),
                ("minimumJumpHeight", 0.5f), ("stairsLayer", Mask(Stairs)), ("stairsVerticalCheckOffset", 0.5f),
                ("stairsCheckRadius", 0.3f), ("stairsMaxSpeed", 2.5f), ("stairsAcceleration", 20f), ("stairsDeceleration", 30f));

            var controller = New<IanController>("Ian");
            // The layer index comes from the controller's own layer enum, not from a name lookup.
            controller.gameObject.layer = (int)IanController.LayersDirectory.Player;
            controller.tag = "Player";
            controller.transform.position = position;
            var body = controller.Add<Rigidbody2D>();
            // Matches the settings' gravityScale of 3.
            body.gravityScale = 3f;
            body.constraints = RigidbodyConstraints2D.FreezeRotation;
            var collider = controller.Add<BoxCollider2D>();
            // With offset 0.95, the 1.6-tall box spans y 0.15 to 1.75 above Ian's position, so its
            // bottom sits 0.15 above the feet.
            collider.size = new Vector2(0.6f, 1.6f);
            collider.offset = new Vector2(0, 0.95f);
            var center = New<Transform>("Center", controller.transform);
            center.localPosition = new Vector3(0, 0.9f);
            var stats = controller.Add<IanStats>().Set("hasBionicLeg", true);
            // Each Set returns the component, so the calls chain.
            var input = controller.Add<IanInput>().Set("controller", controller).Set("jumpBuffer", 0.1f)
                .Set("maxDoorInteractionBuffer", 0.2f);
            controller.Add<IanPhysics>().Set("controller", controller);
            var audio = controller.Add<IanAudioHandler>().Set("entitySettings", settings);
            controller.Add<IanInteractionHandler>().Set("controller", controller).Set("input", input).Set("settings", settings);
            // The controller is wired after stats, input and audio exist.
            controller.Set("center", center).Set("settings", settings).Set("stats", stats).Set("audioHandler", audio)
                .Set("input", input);

            var visual = New<IanVisual>("Visual", controller.transform);
            visual.Add<Animator>();
            visual.Add<IanAnimatorEvents>();
            // Both override controllers share one clip array, one named for the bionic leg and one
            // for the crutches.
            visual.Set("visuals", visual.transform).Set("settings", settings)
                .Set("bionicLegAnimator", new AnimatorOverrideController { name = "IanBionicLeg", animationClips = animationClips })
                .Set("crutchesAnimator", new AnimatorOverrideController { name = "IanCrutches", animationClips = animationClips });
            return controller;
        }

        private static void BuildFollower(Vector2 position)
        {
            // The idle list holds two weighted entries, breathing with chance 3 and looking around
            // with chance 1.
            var clips = Asset<FollowerAnimationClips>("FollowerClips",
                ("idle", new[] { Chance("IdleBreathe", 1.5f, 3f), Chance("IdleLookAround", 2f, 1f) }),
                ("running", new AnimatorState("Running", 0.6f)), ("upStairs", new AnimatorState("UpStairs", 0.6f)),
                ("downStairs", new AnimatorState("DownStairs", 0.6f)));
            var settings = Asset<FollowerSettings>("FollowerSettings",
                ("groundMask", Mask(Ground, Platform, StairTop)), ("stairsMask", Mask(Stairs)), ("stairTopMask", Mask(StairTop)),
                ("animationClips", clips));

            // FollowerPathfinder is the root component, and the controller is added to the same
            // object.
            var pathfinder = New<FollowerPathfinder>("Follower");
            pathfinder.gameObject.layer = (int)FollowerController.LayersDirectory.Follower;
            pathfinder.transform.position = position;
            var body = pathfinder.Add<Rigidbody2D>();
            body.gravityScale = 3f;
            body.constraints = RigidbodyConstraints2D.FreezeRotation;
            var collider = pathfinder.Add<BoxCollider2D>();
            // With offset 0.85, the 1.4-tall box spans y 0.15 to 1.55, the same 0.15 gap above the
            // feet as Ian's.
            collider.size = new Vector2(0.6f, 1.4f);
            collider.offset = new Vector2(0, 0.85f);
            // The pathfinder drives the agent itself each physics step, so the agent does not move on its own.
            pathfinder.Add<AIPath>().enabled = false;
            var controller = pathfinder.Add<FollowerController>();
            var center = New<Transform>("Center", pathfinder.transform);
            center.localPosition = new Vector3(0, 0.8f);
            var visuals = New<FollowerVisuals>("Visual", pathfinder.transform);
            visuals.Set("controller", controller).Set("animator", visuals.Add<Animator>())
                .Set("spriteRenderer", visuals.Add<SpriteRenderer>());
            // The pathfinder receives a material with friction 1.
            pathfinder.Set("settings", settings).Set("controller", controller).Set("GripMaterial", new PhysicsMaterial2D("Grip") { friction = 1f });
            // The follower starts with following set to true.
            controller.Set("following", true).Set("followingFlag", FollowingFlag).Set("settings", settings)
                .Set("pathfinder", pathfinder).Set("visuals", visuals).Set("center", center);
        }

        /// <summary>An idle animation with its weight, as the clips asset's list holds it.</summary>
        private static AnimationChance Chance(string state, float length, float chance)
        {
            // Held as object so reflection sets fields on the one instance that is returned; for a
            // value type, setting fields through reflection on a local would change only a boxed
            // copy.
            object value = new AnimationChance();
            value.Set("animation", new AnimatorState(state, length)).Set("chance", chance);
            return (AnimationChance)value;
        }

        #endregion

        #region World

        private static void BuildWorld()
        {
            // The floor is 56 wide, centred at 18, so it spans x -10 to 46 with its top at y 0;
            // the walls fill x -11 to -10 and 46 to 47, from y 0 to 10.
            Box("Floor", new Vector2(18, -0.5f), new Vector2(56, 1), Ground);
            Box("WallLeft", new Vector2(-10.5f, 5), new Vector2(1, 10), Ground);
            Box("WallRight", new Vector2(46.5f, 5), new Vector2(1, 10), Ground);
            // The slope: ten steps of 0.1 over 4 units, up to a ledge.
            for (int i = 0; i < 10; i++) Box("Slope" + i, new Vector2(6.2f + 0.4f * i, 0.05f * (i + 1)), new Vector2(0.4f, 0.1f * (i + 1)), Ground);
            // Step i is 0.4 wide, centred at 6.2 + 0.4i and half its height up, so it stands on y
            // 0; step 0 covers x 6.0 to 6.4 at height 0.1, and step 9 covers 9.6 to 10.0 at height
            // 1.0, meeting this ledge (x 10 to 12, top y 1).
            Box("Ledge", new Vector2(11, 0.5f), new Vector2(2, 1), Ground);

            // A trigger on the Stairs layer over x 16 to 20 and y 0 to 4, so it is not solid; the
            // stair top above spans x 16 to 24 at y 3.8 to 4.0.
            Box("Stairs", new Vector2(18, 2), new Vector2(4, 4), Stairs, trigger: true);
            var stairTop = OneWay("StairTop", new Vector2(20, 3.9f), new Vector2(8, 0.2f), StairTop);
            // Heading down the stairs (down and left) at their top takes the stair top out of the mover's ground check.
            var trigger = Box("StairTopTrigger", new Vector2(18, 4.5f), new Vector2(4, 1), 0, trigger: true).Add<DirectionalTrigger>();
            // The trigger is aimed at the stair top's object and activates for the direction (-1,
            // -1).
            trigger.Set("targetPlatform", stairTop.gameObject).Set("directionToActivate", new Vector2(-1, -1));
            // The platform spans x 26 to 30, with its top at y 1.2.
            OneWay("Platform", new Vector2(28, 1.1f), new Vector2(4, 0.2f), Platform);
        }

        private static Collider2D Box(string name, Vector2 center, Vector2 size, int layer, Transform parent = null, bool trigger = false)
        {
            // With no parent, the object is made without a parent; the position is set in world
            // space after parenting.
            var box = New<BoxCollider2D>(name, parent);
            box.gameObject.layer = layer;
            box.transform.position = center;
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }

        private static BasicPlatform OneWay(string name, Vector2 center, Vector2 size, int layer)
        {
            var box = Box(name, center, size, layer);
            // usedByEffector hands this collider's contacts to the PlatformEffector2D added next.
            box.usedByEffector = true;
            box.Add<PlatformEffector2D>();
            return box.Add<BasicPlatform>();
        }

        private static void BuildDoors()
        {
            var manager = New<DoorManager>("Doors");
            // Door C has target type 1 and a target game scene loaded from Resources by name.
            NewDoor("DoorC", -8, Letter.C, Letter.A, 1, manager.transform).Set("targetGameScene", Resources.Load<GameScene>("Level1"));
            NewDoor("DoorA", -5, Letter.A, Letter.B, 0, manager.transform);
            NewDoor("DoorB", 38, Letter.B, Letter.A, 0, manager.transform);
        }

        /// <summary>A door's trigger; targetType 0 is SameScene, 1 DifferentScene, 2 ExitOnly.</summary>
        internal static Door NewDoor(string name, float x, Letter key, Letter target, int targetType, Transform parent)
        {
            // The 1 × 2 trigger is placed at y 0 with offset 1, so it covers y 0 to 2 centred on
            // x.
            var box = Box(name, new Vector2(x, 0), new Vector2(1, 2), 0, parent, trigger: true);
            box.offset = new Vector2(0, 1);
            var door = box.Add<Door>();
            // The TargetType enum is nested and non-public, so it is found by reflection and the
            // int converted with Enum.ToObject; 1 becomes its DifferentScene value. If the type
            // were not found, ToObject would throw on the null type.
            var type = typeof(Door).GetNestedType("TargetType", System.Reflection.BindingFlags.NonPublic);
            return door.Set("doorKey", key).Set("targetDoorKey", target).Set("targetType", System.Enum.ToObject(type, targetType));
        }

        #endregion

        #region Item, elevator, cameras, NPC

        private static void BuildItem(Vector2 position, Transform canvas)
        {
            var item = New<DroppedItem>("Keycard");
            item.transform.position = position;
            var box = item.Add<BoxCollider2D>();
            box.size = new Vector2(0.5f, 0.5f);
            // The offset puts the 0.5 box at y 0.25 to 0.75 above the item.
            box.offset = new Vector2(0, 0.5f);
            var container = new GameObject("Container");
            container.transform.SetParent(item.transform, false);
            var hint = new GameObject("Hint");
            hint.transform.SetParent(item.transform, false);
            // The hint starts hidden; only the item's onShowHint and onHideHint events toggle it.
            hint.SetActive(false);
            var visual = New<DroppedItemVisual>("Visual", item.transform);
            visual.Set("droppedItem", item).Set("animator", visual.Add<Animator>()).Set("pickupState", new AnimatorState("Pickup", 0.5f));
            item.Set("container", container).Set("dialogueItem", Resources.Load<DialogueItem>("Keycard"));
            ((UnityEvent)item.Get("onShowHint")).AddListener(() => hint.SetActive(true));
            ((UnityEvent)item.Get("onHideHint")).AddListener(() => hint.SetActive(false));

            // The dialog starts hidden, and its OK button hides it again.
            var dialog = Ui.Panel<UIAcquiredItemDialog>("AcquiredItemDialog", canvas, shown: false);
            dialog.Set(("iconImage", Ui.Element<Image>("Icon", dialog.transform)),
                ("nameText", Ui.Element<TextMeshProUGUI>("ItemName", dialog.transform)),
                ("descriptionText", Ui.Element<TextMeshProUGUI>("ItemDescription", dialog.transform)));
            Ui.Element<Button>("OkButton", dialog.transform).onClick.AddListener(dialog.Hide);
        }

        private static void BuildElevator(float x, Transform canvas)
        {
            // The cabin is 0.2 tall, centred at -0.1, so its top is flush with the floor at y 0;
            // on the Ground layer it is solid footing.
            var cabin = Box("Elevator", new Vector2(x, -0.1f), new Vector2(2, 0.2f), Ground).Add<Elevator>().Set("speed", 2f);
            var stops = new GameObject("Stops").transform;
            // Listed top first, as they were added in the editor; OnValidate sorts them.
            var top = New<Transform>("StopTop", stops);
            // At y 3.9 the cabin's top reaches 4.0, the height of the stair top.
            top.position = new Vector2(x, 3.9f);
            var bottom = New<Transform>("StopBottom", stops);
            bottom.position = new Vector2(x, -0.1f);
            var manager = New<ElevatorManager>("ElevatorManager").Set("elevator", cabin).Set("stops", new[] { top, bottom });
            Engine.SendMessage(manager, "OnValidate");

            var panel = Ui.Element<UIElevatorPanel>("ElevatorPanel", canvas);
            var buttons = Ui.Element<RectTransform>("ElevatorButtons", panel.transform).gameObject;
            // The buttons start hidden; the panel receives them as its uiContainer.
            buttons.SetActive(false);
            panel.Set("uiContainer", buttons);
            Ui.Element<Button>("UpButton", buttons.transform).onClick.AddListener(manager.GoUp);
            Ui.Element<Button>("DownButton", buttons.transform).onClick.AddListener(manager.GoDown);

            // Standing still in the cabin shows the buttons; moving hides them.
            var zone = Box("ElevatorZone", new Vector2(x, 1), new Vector2(2, 2), 0, cabin.transform, trigger: true).Add<DirectionalTrigger>();
            // The zone is its own target and uses direction zero.
            zone.Set("targetPlatform", zone.gameObject).Set("directionToActivate", Vector2.zero);
            ((UnityEvent)zone.Get("onConditionMet")).AddListener(panel.Show);
            ((UnityEvent)zone.Get("onConditionNotMet")).AddListener(panel.Hide);
        }

        /// <summary>Two camera zones, each switching to its virtual camera when Ian enters.</summary>
        private static void BuildCameras(Transform ian)
        {
            // CamStart spans x -11 to 14 and CamTower 14 to 47, so the zones meet at x 14 without
            // overlap; both cover y -1 to 11.
            CameraZone("CamStart", 1.5f, 25, ian);
            CameraZone("CamTower", 30.5f, 33, ian);
        }

        private static void CameraZone(string name, float x, float width, Transform follow)
        {
            var zone = Box(name + "Zone", new Vector2(x, 5), new Vector2(width, 12), 0, trigger: true);
            zone.Add<CameraTrigger>().Set("virtualCamera", Ui.VirtualCamera(name, follow));
        }

        private static void BuildNpc(float x)
        {
            var npc = New<AnimateNPC>("Npc");
            npc.transform.position = new Vector2(x, 0);
            var visuals = New<Animator>("NpcVisuals", npc.transform);
            visuals.Add<AirWobbleInteractor>().Set("maxSpeed", 2f);
            // The destinations -2 and 2, with the NPC at 42, match the waypoints at 40 and 44 made
            // below.
            npc.Set("animator", visuals).Set("visuals", visuals.transform).Set("walkAnimation", new AnimatorState("Walk", 1f))
                .Set("idles", new[] { new AnimatorState("IdleA", 1f), new AnimatorState("IdleB", 1f) })
                .Set("idleAnimationRange", new Vector2Int(1, 2)).Set("closeEnough", 0.05f)
                .Set("destinations", new[] { -2f, 2f }).Set("speed", 1f);

            // The NPC's dialogue waits for the player and holds one dialogue.
            var talk = npc.Add<DialogueNpc>().Set(("playMode", DialoguePlayMode.WaitForPlayer), ("dialogues", new[] { Dialogues.Npc() }));
            // A 1 × 2 trigger standing on the NPC's feet.
            npc.Add<BoxCollider2D>().Set(("isTrigger", true), ("size", new Vector2(1, 2)), ("offset", new Vector2(0, 1)));
            var listener = npc.Add<DialogueTriggerListener>();
            // FlagEvent is a nested non-public type, so it is created by reflection; its array is
            // also made with that element type, since an object array could not be written to the
            // FlagEvent-array field.
            var flagEvent = System.Activator.CreateInstance(typeof(FlagListener).GetNestedType("FlagEvent", System.Reflection.BindingFlags.NonPublic));
            var stop = new UnityEvent();
            // When the flag keyed by Dialogues.TriggerKey is invoked, this disables the AnimateNPC
            // component.
            stop.AddListener(() => npc.enabled = false);
            flagEvent.Set(("flag", Dialogues.TriggerKey), ("onInvoked", stop));
            var events = System.Array.CreateInstance(flagEvent.GetType(), 1);
            events.SetValue(flagEvent, 0);
            listener.Set("flagEvents", events);
            talk.Set("listener", listener);

            // Waypoint0 branches to two ends, one 2 ahead on the ground and one 2 ahead at y 2.
            var start = New<Waypoint>("Waypoint0");
            start.transform.position = new Vector2(x - 2, 0);
            var ends = new[] { New<Waypoint>("Waypoint1"), New<Waypoint>("Waypoint2") };
            ends[0].transform.position = new Vector2(x + 2, 0);
            ends[1].transform.position = new Vector2(x + 2, 2);
            start.Set("branches", new System.Collections.Generic.List<Waypoint>(ends));
        }

        #endregion

        /// <summary>A thought in a zone past the platform, with its saved progress, and what Ian says on arrival.</summary>
        private static void BuildDialogueTriggers()
        {
            // The zone spans x 31 to 32 and y 0 to 3, just past the platform's end at x 30.
            var zone = Box("ThoughtZone", new Vector2(31.5f, 1.5f), new Vector2(1, 3), 0, trigger: true);
            // The GUID is a fixed literal, so the trigger carries the same id every time the scene
            // is built.
            zone.Add<GuidComponent>().Set("guid", "6f1c1b0e-3f7a-4a59-9a63-2c1d2a4b5e61");
            // disableOnUse is set, and it plays in GameplayMode.
            zone.Add<DialogueTrigger>().Set(("playMode", DialoguePlayMode.GameplayMode), ("disableOnUse", true),
                ("dialogues", new[] { Dialogues.Thought() }));
            // Placed at y -50, far below the floor, where nothing reaches it; it plays through
            // playOnStart instead.
            var arrival = Box("Arrival", new Vector2(0, -50), new Vector2(1, 1), 0, trigger: true);
            arrival.Add<DialogueTrigger>().Set(("playMode", DialoguePlayMode.AutoAdvance), ("playOnStart", true),
                ("dialogues", new[] { Dialogues.Arrival() }));
        }

        private static LayerMask Mask(params int[] layers)
        {
            // Each index sets one bit: layers 8 and 9 would give 256 | 512 = 768; with no layers
            // the mask stays 0.
            int mask = 0;
            foreach (var layer in layers) mask |= 1 << layer;
            return new LayerMask(mask);
        }
    }
}
