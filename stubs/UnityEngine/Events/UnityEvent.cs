// Stand-in for the Unity engine: UnityEvent and UnityAction, calling their runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Runtime listeners, called in the order they were added.</summary>
    public abstract class UnityEventBase {
        readonly List<Delegate> m_Calls = new List<Delegate>();
        internal void Add(Delegate call) { if (call != null) m_Calls.Add(call); }
        internal void Remove(Delegate call) { int i = m_Calls.LastIndexOf(call); if (i >= 0) m_Calls.RemoveAt(i); }
        internal Delegate[] Calls { get { return m_Calls.ToArray(); } }
    }

    public class UnityEvent : UnityEventBase {
        public void AddListener(UnityAction call) { Add(call); }
        public void Invoke() { foreach (Delegate d in Calls) ((UnityAction)d)(); }
    }

    public abstract class UnityEvent<T0> : UnityEventBase {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { foreach (Delegate d in Calls) ((UnityAction<T0>)d)(arg0); }
    }

    /// <summary>The game only declares subclasses of these (src/Event.cs); nobody listens to them.</summary>
    public abstract class UnityEvent<T0, T1> : UnityEventBase { }
    public abstract class UnityEvent<T0, T1, T2> : UnityEventBase { }
    public abstract class UnityEvent<T0, T1, T2, T3> : UnityEventBase { }
}
