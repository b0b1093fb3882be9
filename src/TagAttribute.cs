using UnityEngine;

namespace Melretec
{
    /// <summary>
    /// Shows a string field as a tag picker in the inspector.
    /// </summary>
    public sealed class TagAttribute : PropertyAttribute
    {
    }
}
