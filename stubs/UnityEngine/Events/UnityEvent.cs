// Stand-in for the Unity engine: UnityEvent and UnityAction, calling their runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    /// <summary>Runtime listeners, called in the order they were added.</summary>
    public abstract class UnityEventBase {
        readonly List<Delegate> m_Calls = new List<Delegate>();
        internal void Add(Delegate call) { if (call != null) m_Calls.Add(call); }
        internal void Remove(Delegate call) { int i = m_Calls.LastIndexOf(call); if (i >= 0) m_Calls.RemoveAt(i); }
        internal Delegate[] Calls { get { return m_Calls.ToArray(); } }
        public void RemoveAllListeners() { m_Calls.Clear(); }
    }

    public class UnityEvent : UnityEventBase {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { foreach (Delegate d in Calls) ((UnityAction)d)(); }
    }

    public abstract class UnityEvent<T0> : UnityEventBase {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { foreach (Delegate d in Calls) ((UnityAction<T0>)d)(arg0); }
    }

    public abstract class UnityEvent<T0, T1> : UnityEventBase {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (Delegate d in Calls) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }

    public abstract class UnityEvent<T0, T1, T2> : UnityEventBase {
        public void AddListener(UnityAction<T0, T1, T2> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (Delegate d in Calls) ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2); }
    }

    public abstract class UnityEvent<T0, T1, T2, T3> : UnityEventBase {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) { foreach (Delegate d in Calls) ((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3); }
    }
}
