// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent lists of runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal readonly List<Delegate> calls = new List<Delegate>();
        public void RemoveAllListeners() => calls.Clear();
        protected void Add(Delegate d) { if (d != null) calls.Add(d); }
        protected void Remove(Delegate d) => calls.Remove(d);
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        /// <summary>
        /// Only listeners added at runtime are called; Unity's Invoke also calls the persistent
        /// listeners set up in the Inspector.
        /// </summary>
        public void Invoke() { foreach (var d in calls.ToArray()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0) { foreach (var d in calls.ToArray()) ((UnityAction<T0>)d)(arg0); }
    }
}
