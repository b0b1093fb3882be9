/*
 * Tests dialogue and the inventory in the on-foot Level2. Start resets the save, adds the given
 * flags and loads the level, so its triggers see those flags from the first frame. The helpers
 * read the dialogue box's text, speaker and show animation from the scene by object name. Say
 * waits, presses Next and steps a frame. TalkToNpc puts Ian on the NPC and presses interact. The
 * facts walk through branches chosen by responses, by flags and by items handed over from the
 * inventory.
 */
using System.Linq;
using Play;
using Stubs;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Melretec.EKP.Tests.Game;

namespace Melretec.EKP.Tests
{
    /// <summary>Dialogue and inventory: D1 and D2, in the on-foot level.</summary>
    public class DialogueTests
    {
        /// <summary>
        /// Input control paths passed to Tap: advance a line, talk, open the inventory and close
        /// it.
        /// </summary>
        private const string Next = "<Keyboard>/enter", Interact = "<Keyboard>/e", Inventory = "<Keyboard>/i", Close = "<Keyboard>/backspace";

        /// <summary>A new game's save (flags added), the on-foot level loaded, and its arrival thought over.</summary>
        private static IanController Start(params int[] flags)
        {
            Boot();
            SaveManager.ResetData();
            // Flags are added before the level loads, so dialogue branches that test them see them
            // as soon as they start.
            foreach (var flag in flags) SaveManager.SaveData.AddFlag(flag);
            SceneManager.Instance.LoadGameScene(Resources.Load<GameScene>("Level2"));
            // Three seconds cover the arrival thought, so Ian is free to move when this returns.
            Engine.RunFor(3f);
            return IanController.Instance;
        }

        private static string Text => GameObject.Find("DialogueBox").transform.Find("Text").GetComponent<TMP_Text>().text;
        private static string Speaker => GameObject.Find("DialogueBox").transform.Find("SpeakerName").GetComponent<TMP_Text>().text;
        /// <summary>
        /// The box counts as shown only while its animator is in the Show or ShowRight state.
        /// </summary>
        private static bool BoxShown => GameObject.Find("DialogueBox").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0) is var s &&
                                        (s.IsName("Show") || s.IsName("ShowRight"));
        private static DialogueManager Manager => DialogueManager.Instance;

        private static void Say()
        {
            // The 0.3 s wait lets the current line appear before Next is pressed, and the step
            // after lets the press take effect.
            Engine.RunFor(0.3f);
            Tap(Next);
            Engine.Step();
        }

        private static void TalkToNpc(IanController ian)
        {
            var npc = Object.FindObjectOfType<DialogueNpc>();
            ian.transform.position = npc.transform.position;
            // The 0.2 s pause lets Ian register inside the NPC's zone before interact is pressed.
            Engine.RunFor(0.2f);
            Tap(Interact);
            Engine.RunFor(0.3f);
        }

        [Fact]
        public void D1_TheNpcTalksAsksAndFollowsTheChosenResponse()
        {
            var ian = Start();
            TalkToNpc(ian);
            Assert.True(Manager.DialogueActive);
            Assert.True(BoxShown);
            Assert.Equal("Hello there!", Text);
            Assert.Equal("Ian", Speaker);
            // The first line is spoken by Ian on the left side.
            Assert.Equal(DialogueSide.Left, Manager.CurrentNode.Side);

            Say();
            Engine.RunFor(0.6f);
            Assert.Equal("Can you help me find my keycard?", Text);
            Assert.Equal("Mara", Speaker);
            // While Mara speaks, the NPC's AnimateNPC component is switched off.
            Assert.False(GameObject.Find("Npc").GetComponent<AnimateNPC>().enabled);
            Assert.Equal("I will look for it.", GameObject.Find("Response0").GetComponentInChildren<TMP_Text>().text);
            // The first response leads to Mara's thanks, and one more Next ends the dialogue.
            Click("Response0");
            Engine.RunFor(0.3f);
            Assert.Equal("Thank you, kid.", Text);
            Say();
            Assert.False(Manager.DialogueActive);
            Engine.RunFor(0.5f);
            // Half a second after the end, the box has left its shown states.
            Assert.False(BoxShown);
            // The box takes the speakers' colours while they talk and gets its own back after.
            var border = GameObject.Find("DialogueBox").transform.Find("Border").GetComponent<UnityEngine.UI.Image>();
            Assert.Equal(UISettings.PanelBorderColor, border.color);
        }

        [Fact]
        public void D1_TriggersPlayOnStartAndInTheirZoneWithFlagBranches()
        {
            Boot();
            SaveManager.ResetData();
            SceneManager.Instance.LoadGameScene(Resources.Load<GameScene>("Level2"));
            // With no flags set, the level's start trigger plays the arrival thought on its own.
            Assert.True(RunUntil(() => Manager && Manager.DialogueActive, 4f));
            Assert.Equal("Where am I?", Text);
            // Auto-advance waits 0.02 s a character plus 0.5 s after the box has shown.
            Assert.True(RunUntil(() => !Manager.DialogueActive, 1.2f));
            Engine.RunFor(0.5f);

            var ian = IanController.Instance;
            // x 31.5 is inside ThoughtZone, which starts the stairs thought.
            ian.transform.position = new Vector3(31.5f, 0);
            Engine.RunFor(0.4f);
            // Closing an inventory that is not shown does nothing.
            Tap(Close);
            // The close key did not take the game out of the cutscene.
            Assert.Equal(GameState.Cutscene, GameManager.Instance.CurrentState);
            Assert.Equal("The stairs lead to the tower.", Text);
            Say();
            Engine.RunFor(0.6f);
            Assert.Equal("I should not go up alone.", Text);
            Say();
            Assert.Equal(GameState.Gameplay, GameManager.Instance.CurrentState);
            // The zone's collider is turned off once the thought has played, so walking back in
            // does not replay it.
            Assert.False(GameObject.Find("ThoughtZone").GetComponent<BoxCollider2D>().enabled);

            // A fresh load with FollowingFlag set takes the same thought down its other branch at
            // the second line.
            ian = Start(OnFootLevel.FollowingFlag);
            ian.transform.position = new Vector3(31.5f, 0);
            Engine.RunFor(0.4f);
            Say();
            Engine.RunFor(0.6f);
            Assert.Equal("Good thing we are together.", Text);
        }

        [Fact]
        public void D2_TheInventoryOpensInGameplayAndAnswersAnItemNode()
        {
            var ian = Start();
            Tap(Inventory);
            Engine.RunFor(0.3f);
            // Opening the inventory switches the game to Menu, and with nothing carried no slot is
            // visible.
            Assert.Equal(GameState.Menu, GameManager.Instance.CurrentState);
            Assert.DoesNotContain(Object.FindObjectsOfType<UIInventoryItem>(), s => s.Visible);
            Tap(Close);
            Assert.Equal(GameState.Gameplay, GameManager.Instance.CurrentState);

            // The keycard goes straight into the save before talking, so the item node finds it in
            // the inventory.
            SaveManager.SaveData.AddItem(Resources.Load<DialogueItem>("Keycard"));
            TalkToNpc(ian);
            Say();
            Engine.RunFor(0.6f);
            // The second response reaches the item node, which opens the inventory.
            Click("Response1");
            Engine.RunFor(0.5f);
            Tap(Inventory);
            // Exactly one slot is visible, it holds the keycard, and it already has UI focus.
            var slot = Object.FindObjectsOfType<UIInventoryItem>().Single(s => s.Visible);
            Assert.Equal("Keycard", slot.Item.name);
            Assert.Same(slot.gameObject, UIManager.CurrentSelectedObject);
            // Clicking the keycard slot hands the item over, and the node answers with the
            // matching line.
            EventSystem.current.Click(slot.gameObject);
            Engine.RunFor(0.6f);
            Assert.Equal("That is it! Keep it for now.", Text);
            Say();
            Assert.False(Manager.DialogueActive);
            Assert.Equal(GameState.Gameplay, GameManager.Instance.CurrentState);
        }

        [Fact]
        public void ClosingAnItemNodesInventoryResumesTheDialogueOnceAndAnEmptyDialogueEndsAtOnce()
        {
            var ian = Start();
            TalkToNpc(ian);
            Say();
            Engine.RunFor(0.6f);
            Click("Response1");
            Engine.RunFor(0.5f);
            // Closing the inventory without choosing an item resumes the dialogue on its other
            // line.
            Tap(Close);
            Engine.RunFor(0.6f);
            Assert.Equal("No, that is not it.", Text);
            Say();
            Assert.False(Manager.DialogueActive);
            Tap(Inventory);
            Engine.RunFor(0.3f);
            // Once that dialogue has ended, opening and closing the inventory again returns the
            // game to Gameplay rather than reopening the dialogue.
            Tap(Close);
            Assert.Equal(GameState.Gameplay, GameManager.Instance.CurrentState);

            // A dialogue with no content ends inside StartDialogue, so DialogueActive is already
            // false on return.
            Manager.StartDialogue(SceneKit.Asset<Dialogue>("Empty"), DialoguePlayMode.WaitForPlayer, DialogueUIStyle.Normal);
            Assert.False(Manager.DialogueActive);
        }
    }
}
