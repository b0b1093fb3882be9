// Stand-in for UnityEngine.Events: delegates and UnityEvents whose listeners are added in code
// (the host adds what a scene's inspector would have wired).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase<TDelegate> where TDelegate : Delegate
    {
        private readonly List<TDelegate> _listeners = new List<TDelegate>();
        public void AddListener(TDelegate call) => _listeners.Add(call);
        /// <summary>
        /// Only the first matching listener is removed here, unlike Unity, which removes every
        /// registration of the same delegate target and method.
        /// </summary>
        public void RemoveListener(TDelegate call) => _listeners.Remove(call);
        public void RemoveAllListeners() => _listeners.Clear();
        public int GetListenerCount() => _listeners.Count;
        protected IEnumerable<TDelegate> Listeners => _listeners.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() { foreach (var l in Listeners) l(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { foreach (var l in Listeners) l(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>>
    {
        public void Invoke(T0 arg0, T1 arg1) { foreach (var l in Listeners) l(arg0, arg1); }
    }
}
