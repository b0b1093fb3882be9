namespace Melretec.EKP
{
    /// <summary>
    /// How a dialogue advances and whether it takes over the game state.
    /// </summary>
    public enum DialoguePlayMode
    {
        WaitForPlayer,
        AutoAdvance,
        GameplayMode,
        UsedByTimeline,
    }
}
