using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Melretec
{
    /// <summary>
    /// Runs one coroutine at a time on its owner and calls the completion callbacks when it ends.
    /// Callbacks stay across Play calls and add up; a stopped routine does not complete.
    /// </summary>
    public sealed class CoroutineHandler
    {
        #region Variables

        private readonly MonoBehaviour _owner;
        private Coroutine _coroutine;
        private UnityAction _onComplete;
        private bool _completed;

        #endregion

        #region Properties

        /// <summary>
        /// True while the routine runs.
        /// </summary>
        public bool IsActive => _coroutine != null && _owner && _owner.gameObject.activeInHierarchy;

        #endregion

        #region Functions

        public CoroutineHandler(MonoBehaviour owner) => _owner = owner;

        /// <summary>
        /// Starts a routine on the owner through a new handler.
        /// </summary>
        public static CoroutineHandler Start(MonoBehaviour owner, IEnumerator routine) =>
            new CoroutineHandler(owner).Play(routine);

        /// <summary>
        /// Stops the running routine, if any, and starts this one.
        /// </summary>
        public CoroutineHandler Play(IEnumerator routine)
        {
            Stop();
            _completed = false;
            _coroutine = _owner.StartCoroutine(Run(routine));
            return this;
        }

        public void Stop()
        {
            if (_coroutine != null && _owner) _owner.StopCoroutine(_coroutine);
            _coroutine = null;
        }

        /// <summary>
        /// Adds a callback for the end of the routine. It runs at once when the routine has already
        /// ended.
        /// </summary>
        public CoroutineHandler OnComplete(UnityAction action)
        {
            _onComplete += action;
            if (_completed) action?.Invoke();
            return this;
        }

        private IEnumerator Run(IEnumerator routine)
        {
            yield return routine;
            _coroutine = null;
            _completed = true;
            _onComplete?.Invoke();
        }

        #endregion
    }
}
