// The host's scene files, dialogue part of the on-foot level: the dialogue manager, box and
// inventory panel, and the dialogue assets the level's NPC and triggers play.
using System.Collections.Generic;
using Melretec.EKP;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using static Play.SceneKit;

namespace Play
{
    /// <summary>
    /// Builds the dialogue UI and three Dialogue assets. Each node asset is named after its text
    /// key, and every text is looked up under that key in the Dialogue string table.
    /// </summary>
    public static class Dialogues
    {
        /// <summary>
        /// Set as the triggerKeyOnEnd of the NPC dialogue's greeting, so the key fires when Ian's
        /// first line ends.
        /// </summary>
        public const int TriggerKey = 7;

        /// <summary>The dialogue manager, UI input, the dialogue box and the inventory panel.</summary>
        public static void BuildUi(Transform canvas)
        {
            New<DialogueManager>("DialogueManager");
            // The flags are OR'ed, so UI input stays enabled during gameplay, cutscenes and menus.
            New<InputUI>("InputUI").Set("enabledInStates", GameState.Gameplay | GameState.Cutscene | GameState.Menu);

            var box = Ui.Panel<UIDialogueMenu>("DialogueBox", canvas, shown: false);
            // The box always has three response buttons. The NPC's question uses two of them.
            var responses = new UIDialogueResponse[3];
            for (int i = 0; i < 3; i++)
            {
                var button = Ui.ButtonText("Response" + i, box.transform);
                // Each response wraps the text and button that Ui.ButtonText built, along with the
                // button's styler.
                responses[i] = button.Add<UIDialogueResponse>().Set(("text", button.Get("text")), ("button", button.Get("button")),
                    ("styler", button.Styler));
            }
            var next = Ui.Element<Button>("NextButton", box.transform);
            // Showing and hiding both take 0.25 seconds. The panel styler is the one on the box
            // itself.
            box.Set(("showRightState", new Melretec.AnimatorState("ShowRight", 0.25f)), ("hideRightState", new Melretec.AnimatorState("HideRight", 0.25f)),
                ("useSpeakerColor", true), ("text", Ui.Element<TextMeshProUGUI>("Text", box.transform)), ("nextButton", next),
                ("nextAudioEvent", FMODUnity.EventReference.Find("event:/UI/DialogueNext")),
                ("panelStylers", new[] { box.GetComponent<UIPanelStyler>() }),
                ("speakerName", Ui.Element<TextMeshProUGUI>("SpeakerName", box.transform)),
                ("speakerImage", Ui.Element<Image>("SpeakerImage", box.transform)),
                ("remoteMediumMaterial", new Material { name = "Remote" }), ("responseButtons", responses));

            var inventory = Ui.Panel<UIInventory>("Inventory", canvas, shown: false);
            var prefabs = Ui.Element<RectTransform>("Prefabs", inventory.transform);
            // The slot template sits under an inactive Prefabs object, so it stays hidden while
            // the inventory uses it as its itemPrefab.
            prefabs.gameObject.SetActive(false);
            var slot = Ui.Panel<UIInventoryItem>("Slot", prefabs, shown: false);
            slot.Set(("button", slot.Add<Button>()), ("iconImage", Ui.Element<Image>("Icon", slot.transform)),
                ("nameText", Ui.Element<TextMeshProUGUI>("Name", slot.transform)));
            inventory.Set(("itemPrefab", slot), ("container", Ui.Element<RectTransform>("Slots", inventory.transform)));
        }

        /// <summary>The NPC talks, asks a question and, for one answer, asks to see an item.</summary>
        public static Dialogue Npc()
        {
            // Speaker builds a new asset on each call, so Npc, Thought and Arrival each get their
            // own Ian asset.
            var npc = Speaker("Npc", "npc", new Color(0.9f, 0.6f, 0.2f));
            var ian = Speaker("Ian", "ian", new Color(0.3f, 0.6f, 1f));
            var thanks = Node<DialogueSimpleNode>(npc, "npc_thanks", DialogueSide.Right);
            var keycard = Node<DialogueSimpleNode>(npc, "npc_keycard", DialogueSide.Right, DialogueEmotion.Happy);
            var nothing = Node<DialogueSimpleNode>(npc, "npc_nothing", DialogueSide.Right, DialogueEmotion.Sad);
            // A null item leads to the sad "nothing" line, and the Keycard item leads to the happy
            // keycard line.
            var item = Node<DialogueItemNode>(npc, "npc_show_item", DialogueSide.Right).Set("itemOptions", new List<DialogueItemOption>
            {
                Option(null, nothing), Option(Resources.Load<DialogueItem>("Keycard"), keycard),
            });
            // Answering help leads to thanks, and answering item leads to the item request.
            var question = Node<DialogueResponseNode>(npc, "npc_question", DialogueSide.Right).Set("responses", new List<DialogueResponse>
            {
                Response("answer_help", thanks), Response("answer_item", item),
            });
            // The path runs from Ian's hello to the question, then to thanks or to the item
            // request, and from there to keycard or nothing.
            var hello = Node<DialogueSimpleNode>(ian, "ian_hello", DialogueSide.Left).Set(("childNode", question), ("triggerKeyOnEnd", TriggerKey));
            // All six nodes are listed, including the branches reached only through children.
            return Asset<Dialogue>("NpcDialogue", ("nodes", new List<DialogueNode> { hello, question, item, thanks, keycard, nothing }));
        }

        /// <summary>A thought that branches on whether the follower is following (its save flag).</summary>
        public static Dialogue Thought()
        {
            var ian = Speaker("Ian", "ian", new Color(0.3f, 0.6f, 1f));
            var together = Node<DialogueSimpleNode>(ian, "ian_together", DialogueSide.Left);
            var alone = Node<DialogueSimpleNode>(ian, "ian_alone", DialogueSide.Left, DialogueEmotion.Sad);
            var intro = Node<DialogueSimpleNode>(ian, "ian_stairs", DialogueSide.Left);
            // This node reuses the ian_stairs key, so it gets the same asset name and text as
            // intro. For example, a true flag leads to together and a false one leads to alone.
            var flag = Node<DialogueFlagNode>(ian, "ian_stairs", DialogueSide.Left).Set(("flag", OnFootLevel.FollowingFlag),
                ("childIfTrue", together), ("childIfFalse", alone));
            // Intro's child is set only now because the flag node is built after intro.
            intro.Set("childNode", flag);
            return Asset<Dialogue>("ThoughtDialogue", ("nodes", new List<DialogueNode> { intro, flag, together, alone }));
        }

        /// <summary>What Ian says when the level starts.</summary>
        public static Dialogue Arrival() => Asset<Dialogue>("ArrivalDialogue", ("nodes", new List<DialogueNode>
        {
            Node<DialogueSimpleNode>(Speaker("Ian", "ian", new Color(0.3f, 0.6f, 1f)), "ian_arrival", DialogueSide.Left, DialogueEmotion.Surprised),
        }));

        /// <summary>
        /// Sprites are named from the speaker's name plus the emotion, for example "IanNeutral" and
        /// "IanHappy". Only those two emotions get a sprite.
        /// </summary>
        private static DialogueSpeaker Speaker(string name, string key, Color color) =>
            Asset<DialogueSpeaker>(name, ("nameReference", new LocalizedString("Dialogue", key)), ("color", color),
                ("neutralSprite", Sprite.Create(name + "Neutral")), ("happySprite", Sprite.Create(name + "Happy")));

        /// <summary>
        /// The key serves as both the asset's name and its text key in the Dialogue table.
        /// </summary>
        private static T Node<T>(DialogueSpeaker speaker, string key, DialogueSide side, DialogueEmotion emotion = DialogueEmotion.Neutral)
            where T : DialogueNode =>
            Asset<T>(key, ("speaker", speaker), ("textReference", new LocalizedString("Dialogue", key)), ("side", side), ("emotion", emotion));

        /// <summary>
        /// The item is set through the public Item property, while the child goes through Set like
        /// the other fields.
        /// </summary>
        private static DialogueItemOption Option(DialogueItem item, DialogueNode child) =>
            new DialogueItemOption { Item = item }.Set("childNode", child);

        private static DialogueResponse Response(string key, DialogueNode child) =>
            new DialogueResponse().Set(("textReference", new LocalizedString("Dialogue", key)), ("childNode", child));
    }
}
