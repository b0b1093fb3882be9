namespace Melretec.EKP
{
    /// <summary>
    /// Door keys. None means no target door.
    /// </summary>
    public enum Letter
    {
        None = 0,
        A,
        B,
        C,
        D,
        E,
        F,
    }
}
