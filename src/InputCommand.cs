namespace Melretec.EKP
{
    /// <summary>
    /// The player's commands. Each name (but None) is also the name of its action in the
    /// InputGameActions asset, so FindAction(command.ToString()) finds its bindings.
    /// </summary>
    public enum InputCommand
    {
        None,
        Move,
        Jump,
        Melee,
        Shoot,
        Dash,
        Dodge,
        Guard,
        Missiles,
        Lock,
        Look,
        Cursor,
        Pause,
        Interact,
    }
}
