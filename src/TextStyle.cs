namespace Shade
{
    /// <summary>
    /// Font styles of the UI; UISettings holds a font for each.
    /// </summary>
    public enum TextStyle
    {
        Regular,
        Bold,
    }
}
