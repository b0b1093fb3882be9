namespace Melretec.EKP
{
    /// <summary>
    /// The dialogue box that shows a dialogue; one UIDialogueMenu a style.
    /// </summary>
    public enum DialogueUIStyle
    {
        Normal,
    }
}
