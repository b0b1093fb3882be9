/*
 * Declares an empty component with no fields, methods or Unity messages.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class ScreenPrinter : MonoBehaviour
    {
        
    }
}
