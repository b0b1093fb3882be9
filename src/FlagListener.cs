using System;
using UnityEngine;
using UnityEngine.Events;

namespace Melretec.EKP
{
    /// <summary>
    /// Runs the UnityEvent set for a flag number when that number is invoked.
    /// </summary>
    public abstract class FlagListener : MonoBehaviour
    {
        [Serializable]
        private sealed class FlagEvent
        {
            [SerializeField] private int flag;
            [SerializeField] private UnityEvent onInvoked;

            public int Flag => flag;
            public UnityEvent OnInvoked => onInvoked;
        }

        [SerializeField] private FlagEvent[] flagEvents;

        public void Invoke(int flag)
        {
            foreach (var flagEvent in flagEvents)
            {
                if (flagEvent.Flag == flag) flagEvent.OnInvoked.Invoke();
            }
        }
    }
}
