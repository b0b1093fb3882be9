using UnityEngine;
using UnityEngine.UI;

namespace Melretec.EKP
{
    /// <summary>
    /// Base for components that colour a UI element's border and fill. Either image may be left
    /// empty.
    /// </summary>
    public abstract class UIStylerBase : MonoBehaviour
    {
        [SerializeField] protected Image border;
        [SerializeField] protected Image fill;
    }
}
