/*
 * Base for animated UI panels. Show and Hide cross-fade the animator to a configured state, raise
 * their started event at once and run a routine that waits that state's length in real time,
 * raising the ended event when it completes. Each of them stops the other's routine before
 * starting its own. AnimationPlaying is true while such a wait runs, so subclasses can ignore
 * input during transitions. Subclasses must call base.Awake, because the routines that Show and
 * Hide use are created there.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Melretec.EKP
{
    public abstract class UIBasePanel : MonoBehaviour
    {
        [SerializeField] protected Animator animator;
        [SerializeField] protected AnimatorState showState;
        [SerializeField] protected AnimatorState hideState;
        
        protected CoroutineHandler showRoutine;
        protected CoroutineHandler hideRoutine;

        /// <summary>
        /// These events forward to the serialized UnityEvents, so listeners added in code are
        /// invoked along with those set in the Inspector.
        /// </summary>
        public event UnityAction OnShowStarted
        {
            add => onShowStarted.AddListener(value);
            remove => onShowStarted.RemoveListener(value);
        }

        public event UnityAction OnShowEnded
        {
            add => onShowEnded.AddListener(value);
            remove => onShowEnded.RemoveListener(value);
        }

        public event UnityAction OnHideStarted
        {
            add => onHideStarted.AddListener(value);
            remove => onHideStarted.RemoveListener(value);
        }

        public event UnityAction OnHideEnded
        {
            add => onHideEnded.AddListener(value);
            remove => onHideEnded.RemoveListener(value);
        }
        
        /// <summary>
        /// Set only by AwaitAnimation; when two waits overlap, the first to finish clears it.
        /// </summary>
        protected bool AnimationPlaying { get; private set; }
        
        [SerializeField] private UnityEvent onShowStarted;
        [SerializeField] private UnityEvent onShowEnded;
        [SerializeField] private UnityEvent onHideStarted;
        [SerializeField] private UnityEvent onHideEnded;

        protected virtual void Awake()
        {
            showRoutine = new CoroutineHandler(this);
            showRoutine.OnComplete(() => onShowEnded?.Invoke());
            hideRoutine = new CoroutineHandler(this);
            hideRoutine.OnComplete(() => onHideEnded?.Invoke());
        }

        protected virtual void OnDestroy() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }

        public virtual void Show()
        {
            hideRoutine.Stop();
            // A zero transition duration switches to the state immediately, and the cast value is
            // passed as the state's hash.
            animator.CrossFade((int)showState, 0f);
            onShowStarted?.Invoke();
            showRoutine.Play(AwaitAnimation(showState.Length));
        }

        public virtual void Hide()
        {
            // Clearing the selection first keeps focus from staying on a control inside the panel
            // that is hiding.
            UIManager.CurrentSelectedObject = null;
            showRoutine.Stop();
            animator.CrossFade((int)hideState, 0f);
            onHideStarted?.Invoke();
            hideRoutine.Play(AwaitAnimation(hideState.Length));
        }

        /// <summary>
        /// Plays any state without touching showRoutine or hideRoutine, so no started or ended
        /// events fire; callers chain onto the returned handler.
        /// </summary>
        protected CoroutineHandler Play(AnimatorState state)
        {
            animator.CrossFade((int)state, 0f);
            return CoroutineHandler.Start(this, AwaitAnimation(state.Length));
        }

        private IEnumerator AwaitAnimation(float duration)
        {
            AnimationPlaying = true;
            yield return new WaitForSecondsRealtime(duration);
            AnimationPlaying = false;
        }
    }
}
