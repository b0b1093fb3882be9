using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// A pair of animator states that close the screen before a move and open it after.
    /// </summary>
    [CreateAssetMenu(fileName = "TransitionSet", menuName = "EKP/Transition Set")]
    public sealed class TransitionSet : ScriptableObject
    {
        [SerializeField] private AnimatorState closeState;
        [SerializeField] private AnimatorState openState;

        public AnimatorState CloseState => closeState;
        public AnimatorState OpenState => openState;
    }
}
