// Stand-in for the Unity engine: MonoBehaviour, its coroutine API and message lookup by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class MonoBehaviour : Behaviour {
        [NonSerialized] internal bool m_Awoken, m_On, m_Started, m_StartQueued;

        public Coroutine StartCoroutine(IEnumerator routine) {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_Destroyed || !m_GameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }
        public void StopAllCoroutines() { Coroutines.StopAll(this); }
    }

    /// <summary>Finds Unity's messages (Awake, Update, ...) by name on a type and its bases, at any access level.</summary>
    static class Messages {
        static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static MethodInfo Find(Type type, string name) {
            if (s_Cache.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType) {
                foreach (MethodInfo m in t.GetMethods(Flags)) {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == (name == "OnApplicationFocus" ? 1 : 0) && (ps.Length == 0 || ps[0].ParameterType == typeof(bool))) { found = m; break; }
                }
                if (found != null) break;
            }
            s_Cache[(type, name)] = found;
            return found;
        }

        /// <summary>Calls the message if the behaviour has it; exceptions are logged, as Unity does.</summary>
        internal static object Send(MonoBehaviour mb, string name, bool arg = false) {
            MethodInfo m = Find(mb.GetType(), name);
            if (m == null) return null;
            try {
                return m.Invoke(mb, name != "OnApplicationFocus" ? null : new object[] { arg });
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }
}
