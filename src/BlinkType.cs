namespace Melretec.EKP
{
    /// <summary>
    /// How an entity's sprite blinks: two hard flashes, one fade, or a repeating fade.
    /// </summary>
    public enum BlinkType
    {
        TwiceHard,
        FadeOneShot,
        Fade,
    }
}
