// Stand-in for the Unity engine: coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Base of custom waits: the coroutine waits while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction {
        float m_WaitUntil = -1f;
        readonly float m_WaitTime;
        public WaitForSecondsRealtime(float time) { m_WaitTime = time; }
        public override bool keepWaiting {
            get {
                if (m_WaitUntil < 0f) m_WaitUntil = Time.unscaledTime + m_WaitTime;
                bool wait = Time.unscaledTime < m_WaitUntil;
                if (!wait) Reset();
                return wait;
            }
        }
        public override void Reset() { m_WaitUntil = -1f; }
    }

    /// <summary>A running coroutine; yield it to wait until it has finished.</summary>
    public sealed class Coroutine : YieldInstruction {
        internal enum Wait { Frame, Seconds, EndOfFrame, Coroutine }
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal Wait m_Wait;
        internal float m_Until;
        internal int m_StepFrame;
        internal Coroutine m_WaitFor;
        internal Coroutine() { }
    }

    /// <summary>The scheduler: steps coroutines in the frame phases of PlayerLoop.</summary>
    static class Coroutines {
        static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine) {
            var co = new Coroutine { m_Owner = owner };
            co.m_Stack.Push(routine);
            s_Running.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co) {
            co.m_StepFrame = Time.frameCount;
            while (!co.m_Done) {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); } catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (co.m_Done) return;
                if (!moved) {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                switch (top.Current) {
                    case WaitForSeconds w: co.m_Wait = Coroutine.Wait.Seconds; co.m_Until = Time.time + w.m_Seconds; return;
                    case WaitForEndOfFrame _: co.m_Wait = Coroutine.Wait.EndOfFrame; return;
                    case Coroutine c:
                        if (c.m_Done) continue;
                        co.m_Wait = Coroutine.Wait.Coroutine; co.m_WaitFor = c; return;
                    case IEnumerator e: co.m_Stack.Push(e); continue;
                    default: co.m_Wait = Coroutine.Wait.Frame; return;
                }
            }
        }

        static void Finish(Coroutine co) {
            co.m_Done = true;
            s_Running.Remove(co);
            foreach (Coroutine w in s_Running.ToArray())
                if (!w.m_Done && w.m_Wait == Coroutine.Wait.Coroutine && w.m_WaitFor == co) Step(w);
        }

        /// <summary>Resumes the coroutines whose wait is over (after Update) or, with endOfFrame, those waiting for the frame's end.</summary>
        internal static void Run(bool endOfFrame) {
            foreach (Coroutine co in s_Running.ToArray()) {
                if (co.m_Done) continue;
                bool ready;
                if (endOfFrame) ready = co.m_Wait == Coroutine.Wait.EndOfFrame;
                else switch (co.m_Wait) {
                    case Coroutine.Wait.Frame: ready = co.m_StepFrame < Time.frameCount; break;
                    case Coroutine.Wait.Seconds: ready = co.m_StepFrame < Time.frameCount && Time.time >= co.m_Until; break;
                    case Coroutine.Wait.Coroutine: ready = co.m_WaitFor.m_Done; break;
                    default: ready = false; break;
                }
                if (ready) Step(co);
            }
        }

        internal static void Stop(Coroutine co) { co.m_Done = true; s_Running.Remove(co); }
        internal static void StopAll(MonoBehaviour owner) {
            foreach (Coroutine co in s_Running.ToArray()) if (co.m_Owner == (object)owner) Stop(co);
        }
        internal static void Clear() { foreach (Coroutine co in s_Running) co.m_Done = true; s_Running.Clear(); }
    }
}
