/*
 * Defines the assets for branching dialogue: a Dialogue whose first node is the root, node types
 * that each choose their successor through ChildNode, items and responses that pick branches,
 * speakers with emotion portraits, and global dialogue settings. Callers walk a dialogue by
 * reading ChildNode again and again. Item and response nodes expect SelectedItem or
 * SelectedResponse to be set before that read and clear it during the read, so each selection
 * steers only one step. Conditional nodes check save flags at the moment of the read, and all text
 * is localized through LocaleHandler each time it is read.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Localization;

namespace Melretec.EKP
{
  [CreateAssetMenu(fileName = "Dialogue", menuName = "Dialogue/Dialogue")]
  public sealed class Dialogue : ScriptableObject
  {
    [UnityEngine.SerializeField]
    private List<DialogueNode> nodes;

    public List<DialogueNode> Nodes
      => this.nodes;

    /// <summary>
    /// An empty node list gives a null root, so IsRoot(null) is then true because both sides are
    /// null.
    /// </summary>
    public DialogueNode RootNode => this.nodes.Count > 0 ? this.nodes[0] : null;

    public bool IsRoot(DialogueNode node)
      => node == this.RootNode;
  }

  /// <summary>
  /// ChildNode calls Evaluate on every read, so the branch taken can change between reads as the
  /// evaluated state changes.
  /// </summary>
  public abstract class DialogueConditionalNode : DialogueNode
  {
    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
    protected DialogueNode childIfTrue;

    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
    protected DialogueNode childIfFalse;

    public abstract bool Evaluate();

    public override DialogueNode ChildNode
      => this.GetChildNode(this.Evaluate());

    /// <summary>
    /// Returns the child for a given outcome without calling Evaluate.
    /// </summary>
    public DialogueNode GetChildNode(bool condition)
      => condition ? this.childIfTrue : this.childIfFalse;
  }

  public sealed class DialogueFlagNode : DialogueConditionalNode
  {
    [UnityEngine.SerializeField]
    private int flag;

    /// <summary>
    /// True when the save data has this flag number, which selects childIfTrue.
    /// </summary>
    public override bool Evaluate()
      => SaveManager.SaveData.HasFlag(flag);
  }

  [CreateAssetMenu(fileName = "Item", menuName = "Dialogue/Item")]
  public sealed class DialogueItem : ScriptableObject, IComparable<DialogueItem>
  {
    [UnityEngine.SerializeField] private int slot;
    [UnityEngine.SerializeField] private LocalizedString nameReference;
    [UnityEngine.SerializeField] private LocalizedString descriptionReference;
    [UnityEngine.SerializeField] private Sprite sprite;

    public int Slot
      => this.slot;

    public string DisplayName
      => LocaleHandler.GetLocalizedString(this.nameReference);

    public string DisplayDescription
      => LocaleHandler.GetLocalizedString(this.descriptionReference);

    public Sprite Sprite => this.sprite;

    /// <summary>
    /// Orders items by slot, for example slots 2 and 5 give -1.
    /// </summary>
    public int CompareTo(DialogueItem other)
    {
      // The same reference gives 0 first. A null or destroyed other makes the Unity bool check
      // fail and returns 1, so it sorts before this item.
      if (this == other) return 0;
      if (!other) return 1;
      return this.slot.CompareTo(other.slot);
    }
  }

  public sealed class DialogueItemNode : DialogueNode
  {
    [UnityEngine.SerializeField] private List<DialogueItemOption> itemOptions;

    public DialogueItem SelectedItem { get; set; }

    public sealed override DialogueNode ChildNode
    {
      get
      {
        // With no selection the first option's child is used, so itemOptions needs at least one
        // entry.
        if (this.SelectedItem == null)
        {
          return this.itemOptions[0].ChildNode;
        }

        // Options are matched by reference. A match clears the selection, so the next read without
        // a new selection takes the first-option fallback. A selection with no matching option is
        // also cleared and falls back to the first option.
        foreach (var option in this.itemOptions)
        {
          if (option.Item != this.SelectedItem) continue;
          this.SelectedItem = null;
          return option.ChildNode;
        }

        this.SelectedItem = null;
        return this.itemOptions[0].ChildNode;
      }
    }

    /// <summary>
    /// Count and the index accessors read options in list order and ignore SelectedItem.
    /// </summary>
    public int Count => this.itemOptions.Count;

    public DialogueNode GetChildNode(int index)
      => this.itemOptions[index].ChildNode;

    public DialogueItemOption this[int index]
      => this.itemOptions[index];
  }

  [Serializable]
  public sealed class DialogueItemOption
  {
    [UnityEngine.SerializeField] private DialogueItem item;
    [UnityEngine.SerializeField, UnityEngine.HideInInspector] private DialogueNode childNode;

    public DialogueNode ChildNode => this.childNode;
    public DialogueItem Item { get => this.item; set => this.item = value; }
  }

  public abstract class DialogueNode : ScriptableObject
  {
    [UnityEngine.SerializeField, UnityEngine.Tooltip("The character who is speaking during this node. It is not related to the NPC.")]
    private DialogueSpeaker speaker;

    [UnityEngine.SerializeField]
    private LocalizedString textReference;

    [UnityEngine.SerializeField]
    private DialogueEmotion emotion;

    [UnityEngine.SerializeField]
    private DialogueSide side = DialogueSide.Right;

    [UnityEngine.SerializeField]
    private DialogueSpeakerMedium medium;

    /// <summary>
    /// A trigger key of 0 is ignored by DialogueTriggerBase.Invoke, so 0 means no trigger.
    /// </summary>
    [UnityEngine.SerializeField]
    private int triggerKeyOnStart;

    [UnityEngine.SerializeField]
    private int triggerKeyOnEnd;

    /// <summary>
    /// Gets the next node in the dialogue.
    /// Depending on the class implementing it, the node could be the child directly connected,
    /// or other child node depending on a condition, or other child node depending of an item selected.
    /// </summary>
    public abstract DialogueNode ChildNode { get; }

    public DialogueSpeaker Speaker => this.speaker;
    /// <summary>
    /// Line endings are not added for node text, unlike the other localized strings here.
    /// </summary>
    public string DisplayText
      => LocaleHandler.GetLocalizedString(this.textReference, addLineEndings: false);

    /// <summary>
    /// Each read of TextLength performs a new localization lookup through DisplayText.
    /// </summary>
    public int TextLength => this.DisplayText.Length;
    public DialogueEmotion Emotion => this.emotion;
    public DialogueSide Side => this.side;
    public DialogueSpeakerMedium Medium => this.medium;
    public int TriggerKeyOnStart => this.triggerKeyOnStart;
    public int TriggerKeyOnEnd => this.triggerKeyOnEnd;

    private Flags Asset
    {
      get => Flags.Current;
      set { }
    }
  }

  /// <summary>
  /// Interact starts the dialogue with the saved or last index. Exists uses Unity's bool
  /// conversion, so it returns false once the component is destroyed.
  /// </summary>
  public sealed class DialogueNpc : DialogueTriggerBase, IInteractable
  {
    public void Interact()
    {
      this.StartDialogue();
    }

    public Transform Transform
      => this.transform;

    public UnityEngine.Object Object
      => this;

    public void ShowHint()
    {
    }

    public void HideHint()
    {
    }

    public bool Exists()
      => this;
  }

  [Serializable]
  public sealed class DialogueResponse
  {
    [UnityEngine.SerializeField]
    private LocalizedString textReference;

    [UnityEngine.SerializeField]
    private string guid;

    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
    private DialogueNode childNode;

    public string DisplayText
      => LocaleHandler.GetLocalizedString(this.textReference);

    public string Guid { get => this.guid; set => this.guid = value; }
    public DialogueNode ChildNode => this.childNode;
  }

  public sealed class DialogueResponseNode : DialogueNode
  {
    /// <summary>
    /// The Unit attribute marks this value as seconds.
    /// </summary>
    [UnityEngine.SerializeField, Unit(Units.Second)]
    private float timeLimit;

    [UnityEngine.SerializeField]
    private List<DialogueResponse> responses;

    public float TimeLimit => this.timeLimit;
    public List<DialogueResponse> Responses => this.responses;
    public int Count => this.responses.Count;
    public DialogueResponse SelectedResponse { get; set; }

    /// <summary>
    /// Reading returns the selected response's child and clears the selection, so a response must
    /// be selected before every read.
    /// </summary>
    public sealed override DialogueNode ChildNode
    {
      get
      {
        DialogueNode childNode = this.SelectedResponse.ChildNode;
        this.SelectedResponse = null;
        return childNode;
      }
    }

    /// <summary>
    /// Index access reads a response directly and leaves SelectedResponse untouched.
    /// </summary>
    public DialogueNode GetChildNode(int index)
      => this.responses[index].ChildNode;

    public string GetDisplayText(int index)
      => this.responses[index].DisplayText;
  }

  /// <summary>
  /// The static accessors load the asset named DialogueSettings from a Resources folder on first
  /// use and cache it. If no such asset loads, Current is null and those accessors throw.
  /// </summary>
  public sealed class DialogueSettings : ScriptableObject
  {
    private const string ASSET_PATH = "Assets/Settings/Resources/DialogueSettings.asset";

    private static DialogueSettings _current;

    [UnityEngine.SerializeField]
    private string tableName;

    [UnityEngine.SerializeField]
    private float delayPerCharacter;

    [UnityEngine.SerializeField]
    private float delayPerNode;

    public static string TableName => Current.tableName;
    public static float DelayPerCharacter => Current.delayPerCharacter;
    public static float DelayPerNode => Current.delayPerNode;

    private static DialogueSettings Current
    {
      get
      {
        // The Unity bool check also treats a destroyed asset as missing, which triggers a reload.
        if (_current)
        {
          return _current;
        }

        _current = Resources.Load<DialogueSettings>("DialogueSettings");
        return _current;
      }
    }
  }

  public sealed class DialogueSimpleNode : DialogueNode
  {
    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
    private DialogueNode childNode;

    public sealed override DialogueNode ChildNode => this.childNode;

    public DialogueNode GetChildNode()
      => this.childNode;
  }

  [CreateAssetMenu(fileName = "Speaker", menuName = "Dialogue/Speaker")]
  public sealed class DialogueSpeaker : ScriptableObject
  {
    [UnityEngine.SerializeField]
    private LocalizedString nameReference;

    [UnityEngine.SerializeField]
    private Color color = Color.white;

    [UnityEngine.SerializeField]
    private Sprite neutralSprite;

    [UnityEngine.SerializeField]
    private Sprite angrySprite;

    [UnityEngine.SerializeField]
    private Sprite embarrassedSprite;

    [UnityEngine.SerializeField]
    private Sprite happySprite;

    [UnityEngine.SerializeField]
    private Sprite sadSprite;

    [UnityEngine.SerializeField]
    private Sprite surprisedSprite;

    [UnityEngine.SerializeField]
    private Sprite shySprite;

    public string DisplayName
      => LocaleHandler.GetLocalizedString(this.nameReference);

    public Color Color => this.color;
    public Color DarkenedColor => ColorResolver.DarkenColor(this.color, 0.35f);
    public Sprite NeutralSprite => this.neutralSprite;
    public Sprite AngrySprite => this.angrySprite;
    public Sprite EmbarrassedSprite => this.embarrassedSprite;
    public Sprite HappySprite => this.happySprite;
    public Sprite SadSprite => this.sadSprite;
    public Sprite SurprisedSprite => this.surprisedSprite;
    public Sprite ShySprite => this.shySprite;

    /// <summary>
    /// Emotions not listed use the neutral sprite. If the chosen sprite is unassigned, the first
    /// assigned sprite in the fixed order neutral, angry, embarrassed, happy, sad, surprised, shy
    /// is used. For example, Happy with no happy or neutral sprite but an angry one returns the
    /// angry sprite.
    /// </summary>
    public Sprite GetSpriteForEmotion(DialogueEmotion emotion)
    {
      Sprite sprite = emotion switch
      {
        DialogueEmotion.Angry => this.angrySprite,
        DialogueEmotion.Embarrassed => this.embarrassedSprite,
        DialogueEmotion.Happy => this.happySprite,
        DialogueEmotion.Sad => this.sadSprite,
        DialogueEmotion.Surprised => this.surprisedSprite,
        DialogueEmotion.Shy => this.shySprite,
        _ => this.neutralSprite
      };

      if (sprite)
      {
        return sprite;
      }

      return this.GetFirstAssignedSprite();
    }

    private Sprite GetFirstAssignedSprite()
    {
      if (this.neutralSprite)
      {
        return this.neutralSprite;
      }

      if (this.angrySprite)
      {
        return this.angrySprite;
      }

      if (this.embarrassedSprite)
      {
        return this.embarrassedSprite;
      }

      if (this.happySprite)
      {
        return this.happySprite;
      }

      if (this.sadSprite)
      {
        return this.sadSprite;
      }

      if (this.surprisedSprite)
      {
        return this.surprisedSprite;
      }

      if (this.shySprite)
      {
        return this.shySprite;
      }

      // Null only when no sprite at all is assigned.
      return null;
    }
  }
}
