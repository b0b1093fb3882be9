using System.Collections;
using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Plays the screen transition around scene loads and door moves. It runs on unscaled time,
    /// since the time scale is lowered while it plays. This class is a persistent singleton.
    /// </summary>
    public sealed class TransitionPlayer : MonoBehaviour
    {
        #region Variables

        private static TransitionPlayer _instance;

        [SerializeField] private Animator animator;
        [SerializeField] private TransitionSet defaultTransition;

        private TransitionSet _transition;

        #endregion

        #region Properties

        public static TransitionPlayer Instance => _instance;

        #endregion

        #region Functions

        private void Awake()
        {
            if (!Singleton.MakePersistent(ref _instance, this)) return;
            _transition = defaultTransition;
            animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        }

        /// <summary>
        /// Uses another transition from the next close on.
        /// </summary>
        public void ChangeTransition(TransitionSet transition) => _transition = transition;

        /// <summary>
        /// Closes the screen. Yield it to wait until it is closed.
        /// </summary>
        public IEnumerator AwaitClose()
        {
            yield return Play(_transition.CloseState);
        }

        /// <summary>
        /// Opens the screen. Yield it to wait until it is open.
        /// </summary>
        public IEnumerator AwaitOpen()
        {
            yield return Play(_transition.OpenState);
        }

        private IEnumerator Play(AnimatorState state)
        {
            animator.CrossFade((int)state, 0f);
            yield return new WaitForSecondsRealtime(state.Length);
        }

        #endregion
    }
}
