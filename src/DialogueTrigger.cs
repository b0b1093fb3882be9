/*
 * Starts dialogues from scene objects. DialogueTriggerBase picks a Dialogue from its array, either
 * by an index stored in save data under its GuidComponent or by an explicit index. It hands the
 * dialogue to DialogueManager, switches the game state in gameplay mode, and raises its start and
 * end events. While a game scene is loaded, it forwards node trigger keys to an optional
 * DialogueTriggerListener. DialogueTrigger starts a dialogue when a tagged collider enters its box
 * and can disable itself after use.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Melretec.EKP
{
  [RequireComponent(typeof(BoxCollider2D))]
  public sealed class DialogueTrigger : DialogueTriggerBase
  {
    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
    private BoxCollider2D collider;

    [UnityEngine.SerializeField, Tag]
    private string tagToCompare = "Player";

    [UnityEngine.SerializeField]
    private bool disableOnUse;

    /// <summary>
    /// Outside play mode the method stops after caching the collider, so the trigger flag and the
    /// saved enabled state are applied only while playing.
    /// </summary>
    protected override void Awake()
    {
      base.Awake();
      if (!this.collider)
      {
        this.collider = this.GetComponent<BoxCollider2D>();
      }

      if (!Application.isPlaying) return;

      this.collider.isTrigger = true;

      if (this.guid)
      {
        // The saved bool is keyed by the guid and defaults to true, so a trigger with no saved
        // entry starts enabled.
        this.collider.enabled = SaveManager.SaveData.GetBool(this.guid.GetGuid(), true);
      }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
      if (!other.CompareTag(this.tagToCompare)) return;

      this.StartDialogue();

      // Disabling the collider stops later entries from starting the dialogue again.
      if (this.disableOnUse)
      {
        this.collider.enabled = false;
      }
    }
  }

  [ExecuteAlways]
  public abstract class DialogueTriggerBase : MonoBehaviour
  {
    [SerializeField]
    protected DialoguePlayMode playMode;

    [SerializeField]
    private DialogueUIStyle uiStyle;

    [SerializeField]
    private bool playOnStart;

    [SerializeField, UnityEngine.Tooltip("This component is optional. Use it if you want to load the dialogue index from the save data..")]
    protected GuidComponent guid;

    [SerializeField]
    private DialogueTriggerListener listener;

    [SerializeField]
    private Dialogue[] dialogues;

    /// <summary>
    /// The index persists between calls. Without a guid, the parameterless StartDialogue reuses the
    /// last index, which is 0 at first.
    /// </summary>
    private int _currentDialogueIndex;
    private Dialogue _currentDialogue;

    public Dialogue[] Dialogues => this.dialogues;

    private DialogueManager Manager => DialogueManager.Instance;

    [SerializeField]
    private UnityEvent onDialogueStart;
    public event UnityAction OnDialogueStart
    {
      add => this.onDialogueStart.AddListener(value);
      remove => this.onDialogueStart.RemoveListener(value);
    }

    [SerializeField]
    private UnityEvent onDialogueEnd;
    public event UnityAction OnDialogueEnd
    {
      add => this.onDialogueEnd.AddListener(value);
      remove => this.onDialogueEnd.RemoveListener(value);
    }

    public void StartDialogue()
    {
      // Requests made while the manager reports an active dialogue are dropped.
      if (this.Manager.DialogueActive) return;

      if (this.guid)
      {
        this._currentDialogueIndex = SaveManager.SaveData.GetInt(this.guid.GetGuid());
      }

      this.StartDialogueInternal();
    }

    public void StartDialogue(int index)
    {
      if (this.Manager.DialogueActive) return;

      this._currentDialogueIndex = index;
      this.StartDialogueInternal();
    }

    private void StartDialogueInternal()
    {
      // An out-of-range index does nothing; for example, index 3 with three dialogues returns
      // before any state change.
      if (this._currentDialogueIndex < 0 || this._currentDialogueIndex >= this.dialogues.Length) return;

      if (this.playMode == DialoguePlayMode.GameplayMode)
      {
        GameManager.Instance.CurrentState = GameState.Cutscene;
      }

      this._currentDialogue = this.dialogues[this._currentDialogueIndex];
      this.Manager.StartDialogue(this._currentDialogue, this.playMode, this.uiStyle);
      this.onDialogueStart?.Invoke();
      // The handler removes itself when the dialogue ends, so each start produces one end
      // callback.
      Manager.OnDialogueEnd += HandleDialogueEnd;
    }

    /// <summary>
    /// Gameplay-mode dialogues return the game to Gameplay, undoing the Cutscene state set at
    /// start.
    /// </summary>
    private void HandleDialogueEnd(DialogueNode node)
    {
      if (this.playMode == DialoguePlayMode.GameplayMode)
      {
        GameManager.Instance.CurrentState = GameState.Gameplay;
      }

      Manager.OnDialogueEnd -= HandleDialogueEnd;
      this.onDialogueEnd?.Invoke();
    }

    protected virtual void Awake()
    {
      if (!this.listener)
      {
        this.listener = this.GetComponent<DialogueTriggerListener>();
      }

      if (!this.guid)
      {
        this.guid = this.GetComponent<GuidComponent>();
      }

      SceneManager.OnGameSceneLoaded += this.OnGameSceneLoaded;
      SceneManager.OnBeforeLoadGameScene += this.OnBeforeLoadGameScene;
    }

    protected virtual void Start()
    {
    }

    /// <summary>
    /// Node callbacks are attached only from scene load until the next scene load begins, so they
    /// are not left attached to the manager across scene changes.
    /// </summary>
    private void OnGameSceneLoaded()
    {
      Manager.OnNodeStart += this.OnNodeStart;
      Manager.OnNodeEnd += this.OnNodeEnd;
      // Played once the scene is loaded, when the dialogue UI listens to the manager. Dialogues
      // driven by a timeline never auto-play.
      if (this.playOnStart && this.playMode != DialoguePlayMode.UsedByTimeline)
      {
        StartDialogue();
      }
    }

    private void OnBeforeLoadGameScene()
    {
      Manager.OnNodeStart -= this.OnNodeStart;
      Manager.OnNodeEnd -= this.OnNodeEnd;
    }

    private void OnNodeStart(int trigger)
    {
      this.Invoke(trigger);
    }

    private void OnNodeEnd(int trigger)
    {
      this.Invoke(trigger);
    }

    /// <summary>
    /// Zero keys are skipped; other keys go to the listener only when one is present.
    /// </summary>
    private void Invoke(int trigger)
    {
      if (trigger == 0)
      {
        return;
      }

      if (this.listener)
      {
        this.listener.Invoke(trigger);
      }
    }
  }

  [RequireComponent(typeof(DialogueTriggerBase))]
  public sealed class DialogueTriggerListener : FlagListener
  {
  }
}
