/*
 * Shows dialogue nodes from DialogueManager in a panel that animates in from the left or the
 * right, with text, speaker name and sprite, up to three response buttons and an optional next
 * button. Each dialogue handler first checks that the manager's UI style matches this menu's, so
 * only the matching menu reacts. The handlers attach when a game scene loads and detach before the
 * next one loads. A node with the same side and speaker as the last one updates in place;
 * otherwise the current panel hides and the new one shows after the hide animation. In
 * auto-advance mode each node waits a delay based on its text length before Next is called.
 */
using FMODUnity;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

namespace Melretec.EKP
{
    public sealed class UIDialogueMenu : UIBasePanel
    {
        [SerializeField] private AnimatorState showRightState;
        [SerializeField] private AnimatorState hideRightState;
        [SerializeField] private bool useSpeakerColor;
        [SerializeField] private DialogueUIStyle uiStyle;
        [SerializeField] private TextMeshProUGUI text;
        [SerializeField] private Button nextButton;
        [SerializeField] private EventReference nextAudioEvent;
        [SerializeField] private UIPanelStyler[] panelStylers;

        [SerializeField] private TextMeshProUGUI speakerName;
        [SerializeField] private Image speakerImage;
        [SerializeField] private Material remoteMediumMaterial;

        /// <summary>
        /// Exactly three slots are required, and BuildResponses fills them in order from the first.
        /// </summary>
        [SerializeField, RequiredListLength(3)] private UIDialogueResponse[] responseButtons = new UIDialogueResponse[3];
        
        private DialogueManager Manager => DialogueManager.Instance;

        /// <summary>
        /// Set while the manager has hidden the dialogue; updates and next input are ignored until
        /// it shows again or the dialogue starts or ends.
        /// </summary>
        private bool _paused;
        
        /// <summary>
        /// Side and speaker of the node last shown. Each update compares against them to choose
        /// between updating in place and swapping panels, and they pick the hide animation.
        /// </summary>
        private DialogueSide _previousSide;
        private DialogueSpeaker _previousSpeaker;

        private FMOD.Studio.EventInstance _nextAudioEvent;

        protected override void Awake()
        {
            base.Awake();
            _nextAudioEvent = AudioManager.CreateEventInstance(nextAudioEvent);
            
            LocalizationSettings.SelectedLocaleChanged += HandleLocaleChanged;
            // Clears the text, the speaker and the responses so the panel starts empty.
            Reset();
            
            if (nextButton)
            {
                // The next button stays hidden until a dialogue starts.
                nextButton.gameObject.SetActive(false);
                nextButton.onClick.AddListener(HandleOnClickNext);
            }

            SceneManager.OnGameSceneLoaded += OnGameSceneLoaded;
            SceneManager.OnBeforeLoadGameScene += OnBeforeLoadGameScene;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _nextAudioEvent.release();
            
            LocalizationSettings.SelectedLocaleChanged -= HandleLocaleChanged;
            SceneManager.OnGameSceneLoaded -= OnGameSceneLoaded;
            SceneManager.OnBeforeLoadGameScene -= OnBeforeLoadGameScene;
        }

        private void OnGameSceneLoaded()
        {
            // Subscribing here rather than in Awake ties the handlers to the DialogueManager
            // instance present after the load; OnBeforeLoadGameScene removes them from that
            // instance.
            Manager.OnDialogueStart += HandleDialogueStart;
            Manager.OnDialogueUpdate += HandleDialogueUpdate;
            Manager.OnDialogueEnd += HandleDialogueEnd;
            Manager.OnHide += HandleOnHide;
            Manager.OnShow += HandleOnShow;
        }

        private void OnBeforeLoadGameScene()
        {
            Manager.OnDialogueStart -= HandleDialogueStart;
            Manager.OnDialogueUpdate -= HandleDialogueUpdate;
            Manager.OnDialogueEnd -= HandleDialogueEnd;
            Manager.OnHide -= HandleOnHide;
            Manager.OnShow -= HandleOnShow;
        }
        
        private void HandleDialogueStart(DialogueNode node)
        {
            if (Manager.UIStyle != uiStyle)
                return;

            _paused = false;

            if (nextButton)
                nextButton.gameObject.SetActive(Manager.PlayMode is DialoguePlayMode.WaitForPlayer or DialoguePlayMode.GameplayMode);

            UpdateValues(node);
            // The node's side picks the show animation; when it ends, auto-advance may queue the
            // next node.
            Show(node.Side).OnComplete(HandleAutoAdvance);

            _previousSide = node.Side;
            _previousSpeaker = node.Speaker;
            
            // Next input is heard only during a dialogue; HandleDialogueEnd unsubscribes it.
            InputUI.OnNextPerformed += OnNextPerformed;
        }

        private void HandleDialogueUpdate(DialogueNode node)
        {
            if (Manager.UIStyle != uiStyle)
                return;
            if (_paused)
                return;

            // With the same side and speaker, the content changes without animation and the
            // auto-advance wait starts right away.
            if (node.Side == _previousSide && node.Speaker == _previousSpeaker)
            {
                UpdateValues(node);
                HandleAutoAdvance();
            }
            else
            {
                // HideCurrent reads _previousSide, which still holds the old node's side here
                // because it is updated only after this call.
                HideCurrent().OnComplete(() =>
                {
                    UpdateValues(node);
                    Show(node.Side).OnComplete(HandleAutoAdvance);
                });
            }

            _previousSide = node.Side;
            _previousSpeaker = node.Speaker;
        }

        private void HandleDialogueEnd(DialogueNode node)
        {
            if (Manager.UIStyle != uiStyle)
                return;

            _paused = false;

            if (nextButton)
                nextButton.gameObject.SetActive(false);
            
            HideCurrent().OnComplete(() =>
            {
                // Runs only after the hide animation finishes, so the panel is emptied after it
                // has animated out.
                UIManager.CurrentSelectedObject = null;
                Reset();
            });
            
            InputUI.OnNextPerformed -= OnNextPerformed;
        }

        private void HandleOnHide()
        {
            if (Manager.UIStyle != uiStyle)
                return;
            
            // The flag is set before hiding, so updates that arrive while the dialogue is hidden
            // are dropped.
            _paused = true;
            HideCurrent();
        }

        private void HandleOnShow()
        {
            if (Manager.UIStyle != uiStyle)
                return;
            
            _paused = false;
            // The current node is drawn again because updates that arrived while paused were
            // dropped.
            UpdateValues(Manager.CurrentNode);
            Show(Manager.CurrentNode.Side);

            _previousSide = Manager.CurrentNode.Side;
            _previousSpeaker = Manager.CurrentNode.Speaker;
        }
        
        private void OnNextPerformed(InputAction.CallbackContext context)
        {
            if (_paused)
                return;
            
            HandleOnClickNext();
        }

        private void HandleLocaleChanged(UnityEngine.Localization.Locale locale)
        {
            // Only a menu with an active dialogue of its own style redraws; the node's display
            // text and the speaker's name are read again.
            if (!Manager.DialogueActive || Manager.UIStyle != uiStyle)
                return;
            
            HideResponses();
            UpdateValues(Manager.CurrentNode);

            // UpdateValues has already set the emotion sprite, and the speaker image is replaced
            // here by the neutral sprite.
            if (!Manager.CurrentNode.Speaker)
                return;

            speakerName.SetText(Manager.CurrentNode.Speaker.DisplayName);
            speakerImage.sprite = Manager.CurrentNode.Speaker.NeutralSprite;
        }

        private void HandleOnClickNext()
        {
            // Next is ignored on any other kind of node, including response nodes, whose buttons
            // call Next themselves.
            if (Manager.CurrentNode is not DialogueSimpleNode)
                return;

            if (Manager.PlayMode is not (DialoguePlayMode.WaitForPlayer or DialoguePlayMode.GameplayMode))
                return;

            // Presses during a show or hide animation are dropped, so quick input cannot skip a
            // node mid-transition.
            if (AnimationPlaying)
                return;

            // The click sound plays only when the advance actually happens.
            _nextAudioEvent.start();
            Manager.Next();
        }

        private void HandleAutoAdvance()
        {
            if (Manager.PlayMode != DialoguePlayMode.AutoAdvance)
                return;

            // Response nodes wait for the player even in auto-advance mode.
            if (Manager.CurrentNode is DialogueResponseNode)
                return;

            // Manager.Next runs when the delay coroutine completes.
            WaitForAutoAdvance().OnComplete(Manager.Next);
        }

        private void UpdateValues(DialogueNode node)
        {
            if (nextButton)
            {
                // The next button appears only when the player advances the dialogue, and never on
                // a response node.
                nextButton.gameObject.SetActive(node is not DialogueResponseNode &&
                                                Manager.PlayMode is DialoguePlayMode.WaitForPlayer or DialoguePlayMode.GameplayMode);
            }

            UpdateText(node);
            UpdateResponses(node);
            UpdateSpeaker(node);
            UpdatePanel(node);
        }

        private void UpdateText(DialogueNode node)
        {
            if (!text)
                return;

            text.SetText(node.DisplayText);
        }

        private void UpdateSpeaker(DialogueNode node)
        {
            // Without a speaker, the previous name, sprite and material stay as they were.
            if (!node.Speaker)
                return;

            if (speakerName)
                speakerName.SetText(node.Speaker.DisplayName);

            if (!speakerImage)
                return;

            speakerImage.sprite = node.Speaker.GetSpriteForEmotion(node.Emotion);
            // Remote speech uses the configured material; any other medium clears it so the image
            // uses the default material.
            speakerImage.material = node.Medium == DialogueSpeakerMedium.Remote ? remoteMediumMaterial : null;
        }

        private void UpdateResponses(DialogueNode node)
        {
            // A node that is not a response node hides every response button.
            if (node is not DialogueResponseNode responseNode)
            {
                HideResponses();
                return;
            }

            BuildResponses(responseNode);
        }

        private void UpdatePanel(DialogueNode node)
        {
            if (!useSpeakerColor)
                return;

            if (!node.Speaker)
                return;
            
            if (panelStylers == null || panelStylers.Length <= 0)
                return;

            foreach (var stylers in panelStylers)
            {
                // Each styler takes the speaker's colour and its darkened variant.
                stylers.OverrideColors(node.Speaker.Color, node.Speaker.DarkenedColor);
            }
        }

        private void BuildResponses(DialogueResponseNode responseNode)
        {
            // Response i goes into slot i, so slot 0 always holds the first response.
            var i = 0;
            foreach (var response in responseNode.Responses)
            {
                var button = responseButtons[i];
                button.SetText(response.DisplayText);
                // Each closure captures its own response, because foreach gives a fresh variable
                // per iteration, and stores it on the node before calling Next.
                button.SetListener(() =>
                {
                    responseNode.SelectedResponse = response;
                    Manager.Next();
                });
                button.gameObject.SetActive(true);
                i++;
            }

            // Focus goes to the first response so a keyboard or gamepad can choose at once.
            UIManager.CurrentSelectedObject = responseButtons[0].gameObject;
        }

        private void Reset()
        {
            if (text)
                text.SetText(string.Empty);

            if (speakerName)
                speakerName.text = string.Empty;

            if (speakerImage)
                speakerImage.sprite = null;

            if (useSpeakerColor && panelStylers != null && panelStylers.Length > 0)
            {
                foreach (var stylers in panelStylers)
                {
                    // The panel colours go back to the defaults.
                    stylers.OverrideColors(UISettings.PanelBorderColor, UISettings.PanelFillColor);
                }
            }

            HideResponses();
        }

        private void HideResponses()
        {
            foreach (var button in responseButtons)
            {
                // Unassigned slots are skipped, since the array can hold null entries.
                if (!button)
                    continue;
                
                button.gameObject.SetActive(false);
            }
        }

        private CoroutineHandler Show(DialogueSide side)
        {
            // Any side other than Left uses the right-hand states.
            return Play(side == DialogueSide.Left ? showState : showRightState);
        }

        private CoroutineHandler HideCurrent()
        {
            return Play(_previousSide == DialogueSide.Left ? hideState : hideRightState);
        }

        private CoroutineHandler WaitForAutoAdvance()
        {
            return CoroutineHandler.Start(this, ImplWait());

            System.Collections.IEnumerator ImplWait()
            {
                // Example: 40 characters with DelayPerCharacter 0.05 and DelayPerNode 1 give 40 ×
                // 0.05 + 1 = 3 seconds, measured in real time.
                var delay = Manager.CurrentNode.TextLength * DialogueSettings.DelayPerCharacter + DialogueSettings.DelayPerNode;
                yield return new WaitForSecondsRealtime(delay);
            }
        }
    }
}
