namespace Melretec.EKP
{
    /// <summary>
    /// The device family the player last pressed a button on. The order is the order of each
    /// action's bindings in the InputGameActions asset, so a scheme's value is its binding index;
    /// Keyboard (with the mouse) is the scheme before any key is pressed.
    /// </summary>
    public enum InputScheme
    {
        Keyboard,
        PlayStation,
        Switch,
        Xbox,
        Gamepad,
    }
}
