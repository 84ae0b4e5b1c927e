// Stand-in for the Unity engine: GameObjects, their components, activation and tags.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public sealed class GameObject : Object {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool withTransform) {
            this.name = name;
            if (withTransform) World.Attach(this, new Transform());
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy {
            get {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }
        /// <summary>
        /// Any non-empty string is taken as the tag here, while Unity throws a UnityException when
        /// the tag is not defined in the project's tag list.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; } }

        /// <summary>Activates or deactivates the object; OnEnable/OnDisable run through the hierarchy.</summary>
        public void SetActive(bool value) {
            if (m_ActiveSelf == value) return;
            bool before = activeInHierarchy;
            m_ActiveSelf = value;
            if (before != activeInHierarchy) World.RefreshHierarchy(this);
        }

        /// <summary>Awake, then OnEnable, when the object is active in the hierarchy; [RequireComponent] types are added first.</summary>
        public T AddComponent<T>() where T : Component { return (T)World.AddComponent(this, typeof(T)); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) {
            foreach (Component c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        /// <summary>Depth first from this object; inactive objects only with includeInactive.</summary>
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive = false) {
            foreach (Component c in World.InChildren(this, type, includeInactive)) return c;
            return null;
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) {
            var l = new List<T>();
            foreach (Component c in World.InChildren(this, typeof(T), includeInactive)) l.Add((T)(object)c);
            return l.ToArray();
        }

        /// <summary>From this object up the parents; inactive objects only with includeInactive.</summary>
        public T GetComponentInParent<T>(bool includeInactive) { return (T)(object)GetComponentInParent(typeof(T), includeInactive); }
        public Component GetComponentInParent(Type type, bool includeInactive = false) {
            foreach (Component c in World.InParent(this, type, includeInactive)) return c;
            return null;
        }

        /// <summary>The first active GameObject with the tag, or null.</summary>
        public static GameObject FindGameObjectWithTag(string tag) {
            // A tag that is not defined just gives null in this stub, unlike Unity, which throws a
            // UnityException for it.
            foreach (GameObject go in World.AllGameObjects(false)) if (go.m_Tag == tag) return go;
            return null;
        }
        /// <summary>An active GameObject by name, or by path "a/b/c" from a root.</summary>
        public static GameObject Find(string name) {
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in World.AllGameObjects(false)) {
                if (go.name != parts[parts.Length - 1]) continue;
                Transform t = go.m_Transform;
                int i = parts.Length - 1;
                while (i > 0 && t.m_Parent != null && t.m_Parent.name == parts[i - 1]) { t = t.m_Parent; i--; }
                if (i == 0 && (parts.Length == 1 || !name.StartsWith("/") || t.m_Parent == null)) return go;
            }
            return null;
        }
    }
}
