/*
 * Runs one dialogue at a time as a walk down a chain of nodes, and turns each step into events for
 * UI, cinematic and trigger listeners. StartDialogue makes the root the current node, Next moves
 * along ChildNode, and Quit clears the state. The current dialogue and node are the only state,
 * and all three methods share it. Flag nodes are passed over without being shown, and item nodes
 * hide the UI and go to OnItemNode listeners. Every other node is announced through
 * OnDialogueUpdate, and each node raises its start trigger key when entered and its end trigger
 * key when left.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace Melretec.EKP
{
    public sealed class DialogueManager : MonoBehaviour
    {
        #region Variables

        private static DialogueManager _instance;

        #endregion

        #region Properties

        public static DialogueManager Instance => _instance;

        private Dialogue _currentDialogue;
        public Dialogue CurrentDialogue => _currentDialogue;

        private DialogueNode _currentNode;
        public DialogueNode CurrentNode => _currentNode;

        /// <summary>
        /// True while a dialogue has been started and not yet quit, using the same implicit bool
        /// test as the node checks.
        /// </summary>
        public bool DialogueActive => _currentDialogue;
        public DialoguePlayMode PlayMode { get; private set; }
        public DialogueUIStyle UIStyle { get; private set; }

        #endregion

        #region Events

        // Node
        public event UnityAction<DialogueNode> OnDialogueStart;
        public event UnityAction<DialogueNode> OnDialogueUpdate;
        public event UnityAction<DialogueNode> OnDialogueEnd;

        // UI
        public event UnityAction OnHide;
        public event UnityAction OnShow;

        // Cinematic
        public event UnityAction<DialogueItemNode> OnItemNode;

        // Triggers
        public event UnityAction<int> OnNodeStart;
        public event UnityAction<int> OnNodeEnd;

        #endregion

        #region Functions

        public void StartDialogue(Dialogue dialogue, DialoguePlayMode playMode, DialogueUIStyle uiStyle)
        {
            // Nothing is raised for a null dialogue or for one whose root node is missing.
            if (dialogue == null) return;

            _currentNode = dialogue.RootNode;

            if (!_currentNode) return;

            _currentDialogue = dialogue;

            PlayMode = playMode;
            UIStyle = uiStyle;

            OnNodeStart?.Invoke(_currentNode.TriggerKeyOnStart);

            // A flag root is left at once: Next raises its end trigger and moves on, so
            // OnDialogueStart receives the node Next settled on, or null if Next quit.
            if (_currentNode is DialogueFlagNode) Next();

            OnDialogueStart?.Invoke(_currentNode);
        }

        public void Quit() => Quit(true);

        /// <summary>
        /// invokeOnEnd is false when Next has already raised the end trigger, so the key is not
        /// raised twice. OnDialogueEnd gets the node current at that moment, which is null when the
        /// end came from a missing child. Play mode and UI style then fall back to WaitForPlayer
        /// and Normal.
        /// </summary>
        private void Quit(bool invokeOnEnd)
        {
            if (invokeOnEnd) OnNodeEnd?.Invoke(_currentNode.TriggerKeyOnEnd);

            OnDialogueEnd?.Invoke(_currentNode);

            _currentDialogue = null;
            _currentNode = null;

            UIStyle = DialogueUIStyle.Normal;
            PlayMode = DialoguePlayMode.WaitForPlayer;
        }

        public void Next()
        {
            // The node being left reports its end trigger before any branch, so every exit path
            // below has already raised it.
            OnNodeEnd?.Invoke(_currentNode.TriggerKeyOnEnd);

            // A response node left with no selected response ends the dialogue.
            if (_currentNode is DialogueResponseNode { SelectedResponse: null })
            {
                Quit(false);
                return;
            }

            _currentNode = _currentNode.ChildNode;

            if (!_currentNode)
            {
                Quit(false);
                return;
            }

            if (_currentNode is DialogueFlagNode)
            {
                Skip();
                return;
            }

            OnNodeStart?.Invoke(_currentNode.TriggerKeyOnStart);

            // Item nodes hide the dialogue UI and go to OnItemNode instead of OnDialogueUpdate.
            if (_currentNode is DialogueItemNode itemNode)
            {
                Hide();
                OnItemNode?.Invoke(itemNode);
                return;
            }

            OnDialogueUpdate?.Invoke(_currentNode);
        }

        /// <summary>
        /// A flag node only raises its start trigger and is never shown; the dialogue moves on to
        /// its child at once. A flag node with no child ends the dialogue.
        /// </summary>
        private void Skip()
        {
            // The flag's start trigger is raised only when it has a child. Next then raises the
            // flag's end trigger and advances, so a run of flag nodes is passed by recursion
            // between Skip and Next.
            if (!_currentNode.ChildNode)
            {
                Quit(false);
                return;
            }

            OnNodeStart?.Invoke(_currentNode.TriggerKeyOnStart);
            Next();
        }

        public void Hide() => OnHide?.Invoke();

        public void Show() => OnShow?.Invoke();

        private void Awake() => Singleton.Make(ref _instance, this);

        public override string ToString()
        {
            if (!_currentDialogue) return base.ToString();

            // Shows the dialogue name with the last six characters of the current node's name.
            return !_currentNode ? $"{_currentDialogue}(None)" : $"{_currentDialogue.name}({_currentNode.name[^6..]})";
        }

        #endregion
    }
}
