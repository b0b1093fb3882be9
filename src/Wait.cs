using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Melretec
{
    /// <summary>
    /// Yield values and delays for coroutines.
    /// </summary>
    public static class Wait
    {
        /// <summary>
        /// Waits one frame.
        /// </summary>
        public static readonly object ForUpdate = null;

        public static WaitUntil Until(Func<bool> predicate) => new WaitUntil(predicate);

        /// <summary>
        /// Waits a number of seconds counted in fixed steps.
        /// </summary>
        public static IEnumerator ForSecondsFixed(float seconds)
        {
            var waitForFixedUpdate = new WaitForFixedUpdate();
            for (float elapsed = 0; elapsed < seconds; elapsed += Time.fixedDeltaTime)
            {
                yield return waitForFixedUpdate;
            }
        }

        /// <summary>
        /// Calls an action after a delay in scaled seconds, on the owner's coroutines.
        /// </summary>
        public static CoroutineHandler Delay(MonoBehaviour owner, float seconds, UnityAction action) =>
            CoroutineHandler.Start(owner, DelayRoutine(seconds)).OnComplete(action);

        private static IEnumerator DelayRoutine(float seconds)
        {
            yield return new WaitForSeconds(seconds);
        }
    }
}
