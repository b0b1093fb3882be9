using System;

namespace Melretec.EKP
{
    /// <summary>
    /// The game's state. Each member is one bit, so a mask of states can enable a component in
    /// several of them.
    /// </summary>
    [Flags]
    public enum GameState
    {
        None = 0,
        Gameplay = 1 << 0,
        Pause = 1 << 1,
        Menu = 1 << 2,
        Cutscene = 1 << 3,
    }
}
