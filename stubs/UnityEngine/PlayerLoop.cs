// Stand-in for the Unity engine: the frame loop (the host's hook), Time and the world of GameObjects.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public static class Time {
        static float s_TimeScale = 1f;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale {
            get { return s_TimeScale; }
            set { if (value < 0f) throw new ArgumentException("Time.timeScale can't be negative"); s_TimeScale = value; }
        }
        internal static void Reset() { deltaTime = unscaledDeltaTime = time = unscaledTime = 0f; frameCount = 0; s_TimeScale = 1f; }
    }

    /// <summary>The host's hook: runs frames and restarts the program.</summary>
    public static class PlayerLoop {
        /// <summary>One frame: Start for new behaviours, Update, coroutines, LateUpdate, UI layout, end-of-frame coroutines, pending destroys.
        /// Destroys the host asked for between frames complete first, as if asked in the frame before.</summary>
        public static void Frame(float deltaTime) {
            if (deltaTime < 0f) throw new ArgumentException("deltaTime can't be negative");
            World.RunDestroys();
            bool first = Time.frameCount == 0;
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            // Unlike Unity, this stub does not cap deltaTime. Unity limits Time.deltaTime to
            // Time.maximumDeltaTime, about a third of a second by default, and advances Time.time
            // by that capped value. So a host step of 1 s at timeScale 1 gives deltaTime 1 here
            // but about 0.333 in Unity.
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.unscaledTime += deltaTime;
            Time.time += Time.deltaTime;
            Input.BeginFrame();
            if (first) World.SendToAll("OnApplicationFocus", true);
            World.RunStarts();
            // No FixedUpdate or physics callbacks are sent in this stub's frame. Unity's loop
            // calls FixedUpdate zero or more times per frame before Update.
            World.SendToStarted("Update");
            Coroutines.Run(false);
            World.SendToStarted("LateUpdate");
            UI.LayoutRebuilder.RebuildAll();
            Coroutines.Run(true);
            World.RunDestroys();
            Input.EndFrame();
        }

        /// <summary>A fresh program start: every object gone at once (no callbacks), engine statics cleared, PlayerPrefs reloaded from its file.</summary>
        public static void Reset() {
            World.Clear();
            Coroutines.Clear();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Application.Reset();
            Random.InitState(Environment.TickCount);
            PlayerPrefs.Load();
            RuntimeInitializers.Run();
        }
    }

    /// <summary>The [RuntimeInitializeOnLoadMethod] methods of the assemblies that use the engine, in Unity's load order.</summary>
    static class RuntimeInitializers {
        static readonly Dictionary<Assembly, MethodInfo[]> s_Methods = new Dictionary<Assembly, MethodInfo[]>();
        /// <summary>
        /// Only these two load types run in this stub. Methods marked AfterAssembliesLoaded,
        /// BeforeSplashScreen or AfterSceneLoad are never invoked, and AfterSceneLoad is the
        /// attribute's default. Unity runs all five load types in turn, so a method with a bare
        /// [RuntimeInitializeOnLoadMethod] runs in Unity but not here.
        /// </summary>
        static readonly RuntimeInitializeLoadType[] s_Order = { RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.BeforeSceneLoad };

        static bool UsesEngine(Assembly a) {
            foreach (AssemblyName r in a.GetReferencedAssemblies()) if (r.Name == "UnityEngine") return true;
            return false;
        }

        static Type[] Types(Assembly a) {
            try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return Array.FindAll(e.Types, t => t != null); }
        }

        /// <summary>Loaded assemblies and the ones they reference (loaded here, so a game not yet touched counts).</summary>
        static void Scan() {
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            var seen = new HashSet<string>();
            while (queue.Count > 0) {
                Assembly a = queue.Dequeue();
                if (a.IsDynamic || !seen.Add(a.FullName)) continue;
                string n = a.GetName().Name;
                if (n.StartsWith("System") || n.StartsWith("Microsoft") || n == "netstandard" || n == "mscorlib") continue;
                if (!s_Methods.ContainsKey(a)) {
                    var list = new List<MethodInfo>();
                    if (UsesEngine(a))
                        foreach (Type t in Types(a))
                            foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                                if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false) && m.GetParameters().Length == 0 && !m.ContainsGenericParameters) list.Add(m);
                    s_Methods[a] = list.ToArray();
                }
                foreach (AssemblyName r in a.GetReferencedAssemblies()) {
                    if (r.Name.StartsWith("System") || r.Name.StartsWith("Microsoft") || seen.Contains(r.FullName)) continue;
                    try { queue.Enqueue(Assembly.Load(r)); } catch (Exception) { }
                }
            }
        }

        internal static void Run() {
            Scan();
            foreach (RuntimeInitializeLoadType type in s_Order)
                foreach (MethodInfo[] methods in s_Methods.Values)
                    foreach (MethodInfo m in methods) {
                        if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>().loadType != type) continue;
                        try { m.Invoke(null, null); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                    }
        }
    }

    /// <summary>The one world: root transforms, behaviours in creation order, lifecycle and destruction.</summary>
    static class World {
        internal static readonly List<Transform> s_Roots = new List<Transform>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        static readonly List<Object> s_Pending = new List<Object>();

        internal static void Attach(GameObject go, Component c) {
            c.m_GameObject = go;
            if (c is Transform t) {
                go.m_Transform = t;
                go.m_Components.Insert(0, t);
                s_Roots.Add(t);
            } else go.m_Components.Add(c);
            if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
            c.OnAttached();
        }

        internal static Component AddComponent(GameObject go, Type type) {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type)) {
                if (type == typeof(RectTransform) && !(go.m_Transform is RectTransform)) go.m_Transform.ReplaceWith(new RectTransform());
                return go.m_Transform;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (go.GetComponent(rc.m_Type0) == null || (rc.m_Type0 == typeof(RectTransform) && !(go.m_Transform is RectTransform)))
                    AddComponent(go, rc.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            if (c is MonoBehaviour mb && go.activeInHierarchy) Refresh(mb);
            return c;
        }

        /// <summary>Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object.</summary>
        internal static void Refresh(MonoBehaviour mb) {
            if (mb.m_Destroyed || mb.m_Dying) return;
            GameObject go = mb.m_GameObject;
            if (!mb.m_Awoken && go.activeInHierarchy) {
                mb.m_Awoken = true;
                Messages.Send(mb, "Awake");
                if (mb.m_Destroyed || mb.m_Dying) return;
            }
            bool on = mb.m_Awoken && mb.enabled && go.activeInHierarchy && !go.m_Dying;
            if (on == mb.m_On) return;
            mb.m_On = on;
            if (on) {
                if (!mb.m_Started && !mb.m_StartQueued) { mb.m_StartQueued = true; s_StartQueue.Add(mb); }
                Messages.Send(mb, "OnEnable");
            } else {
                if (!go.activeInHierarchy) Coroutines.StopAll(mb);
                Messages.Send(mb, "OnDisable");
            }
        }

        /// <summary>Refreshes every behaviour under the object whose active state in the hierarchy has changed.</summary>
        internal static void RefreshHierarchy(GameObject root) {
            var list = new List<MonoBehaviour>();
            Collect(root.m_Transform, list, true);
            foreach (MonoBehaviour mb in list) Refresh(mb);
        }

        static void Collect(Transform t, List<MonoBehaviour> list, bool isRoot) {
            if (!isRoot && !t.m_GameObject.m_ActiveSelf) return;
            foreach (Component c in t.m_GameObject.m_Components) if (c is MonoBehaviour mb) list.Add(mb);
            foreach (Transform child in t.m_Children.ToArray()) Collect(child, list, false);
        }

        internal static void SendToAll(string message, bool arg) {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray()) if (mb.m_On && !mb.m_Destroyed) Messages.Send(mb, message, arg);
        }

        internal static void RunStarts() {
            while (s_StartQueue.Count > 0) {
                MonoBehaviour[] batch = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (MonoBehaviour mb in batch) {
                    mb.m_StartQueued = false;
                    if (mb.m_Destroyed || mb.m_Started || !mb.m_On) continue;
                    mb.m_Started = true;
                    if (Messages.Send(mb, "Start") is System.Collections.IEnumerator routine && mb.isActiveAndEnabled) mb.StartCoroutine(routine);
                }
            }
        }

        internal static void SendToStarted(string message) {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_On && mb.m_Started && !mb.m_Destroyed) Messages.Send(mb, message);
        }

        internal static void ScheduleDestroy(Object obj) {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            if (obj is Transform) {
                Debug.LogError("Destroying the Transform component of '" + obj.name + "' is not permitted. Destroy the GameObject instead.");
                return;
            }
            if (!s_Pending.Contains(obj)) s_Pending.Add(obj);
        }

        internal static void RunDestroys() {
            while (s_Pending.Count > 0) {
                Object[] due = s_Pending.ToArray();
                s_Pending.Clear();
                foreach (Object o in due) DestroyNow(o);
            }
        }

        /// <summary>Destroys at once: OnDisable, then OnDestroy for awoken behaviours, then the objects become null.</summary>
        internal static void DestroyNow(Object obj) {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed || obj.m_Dying) return;
            if (obj is Transform) return;
            if (obj is GameObject go) {
                var gos = new List<GameObject>();
                foreach (Transform t in go.m_Transform.SelfAndDescendants()) { gos.Add(t.m_GameObject); t.m_GameObject.m_Dying = true; }
                var mbs = new List<MonoBehaviour>();
                foreach (GameObject g in gos) foreach (Component c in g.m_Components) if (c is MonoBehaviour mb) mbs.Add(mb);
                foreach (MonoBehaviour mb in mbs) TurnOff(mb);
                foreach (MonoBehaviour mb in mbs) if (mb.m_Awoken) Messages.Send(mb, "OnDestroy");
                go.m_Transform.Unlink();
                foreach (GameObject g in gos) {
                    g.m_Destroyed = true;
                    foreach (Component c in g.m_Components) Remove(c);
                }
            } else if (obj is Component comp) {
                comp.m_Dying = true;
                if (comp is MonoBehaviour mb) {
                    TurnOff(mb);
                    if (mb.m_Awoken) Messages.Send(mb, "OnDestroy");
                }
                comp.m_GameObject.m_Components.Remove(comp);
                Remove(comp);
            } else obj.m_Destroyed = true;
        }

        static void TurnOff(MonoBehaviour mb) {
            mb.m_Dying = true;
            Coroutines.StopAll(mb);
            if (!mb.m_On) return;
            mb.m_On = false;
            Messages.Send(mb, "OnDisable");
        }

        static void Remove(Component c) {
            c.m_Destroyed = true;
            c.OnDetached();
            if (c is MonoBehaviour mb) { s_Behaviours.Remove(mb); Coroutines.StopAll(mb); }
        }

        /// <summary>Game objects in hierarchy order; inactive subtrees skipped unless includeInactive.</summary>
        internal static IEnumerable<GameObject> AllGameObjects(bool includeInactive) {
            foreach (Transform root in s_Roots.ToArray())
                foreach (Transform t in root.SelfAndDescendants(includeInactive))
                    if (!t.m_Destroyed) yield return t.m_GameObject;
        }

        internal static IEnumerable<Object> Enumerate(Type type, bool includeInactive) {
            foreach (GameObject go in AllGameObjects(includeInactive)) {
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_Components.ToArray()) if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static IEnumerable<Component> InChildren(GameObject go, Type type, bool includeInactive) {
            if (!includeInactive && !go.activeInHierarchy) yield break;
            foreach (Transform t in go.m_Transform.SelfAndDescendants(includeInactive))
                foreach (Component c in t.m_GameObject.m_Components.ToArray()) if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
        }

        internal static IEnumerable<Component> InParent(GameObject go, Type type, bool includeInactive) {
            for (Transform t = go.m_Transform; t != null; t = t.m_Parent) {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
                foreach (Component c in t.m_GameObject.m_Components.ToArray()) if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        /// <summary>Everything gone at once, without callbacks.</summary>
        internal static void Clear() {
            foreach (GameObject go in AllGameObjects(true)) {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components) { c.m_Destroyed = true; c.OnDetached(); }
            }
            s_Roots.Clear();
            s_Behaviours.Clear();
            s_StartQueue.Clear();
            s_Pending.Clear();
        }
    }
}
