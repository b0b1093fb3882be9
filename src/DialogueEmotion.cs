namespace Melretec.EKP
{
    /// <summary>
    /// The speaker's expression on a node; it picks the speaker's sprite.
    /// </summary>
    public enum DialogueEmotion
    {
        Neutral,
        Angry,
        Embarrassed,
        Happy,
        Sad,
        Surprised,
        Shy,
    }
}
