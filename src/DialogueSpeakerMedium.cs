namespace Melretec.EKP
{
    /// <summary>
    /// How the speaker talks: in person, or remotely (a different box material).
    /// </summary>
    public enum DialogueSpeakerMedium
    {
        InPerson,
        Remote,
    }
}
