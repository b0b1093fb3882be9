namespace Melretec.EKP
{
    /// <summary>
    /// The side of the dialogue box the speaker shows on.
    /// </summary>
    public enum DialogueSide
    {
        Left,
        Right,
    }
}
