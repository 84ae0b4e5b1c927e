// Stand-in for the Unity engine: components and behaviours attached to GameObjects.
using System;

namespace UnityEngine {
    public class Component : Object {
        [NonSerialized] internal GameObject m_GameObject;

        internal virtual void OnAttached() { }
        internal virtual void OnDetached() { }
        internal override string GetName() { return m_GameObject != null ? m_GameObject.name : base.GetName(); }
        internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.name = value; else base.SetName(value); }

        public Transform transform { get { return m_GameObject?.m_Transform; } }
        public GameObject gameObject { get { return m_GameObject; } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(false); }
    }

    public class Behaviour : Component {
        [SerializeField] bool m_Enabled = true;

        /// <summary>Enabling/disabling sends OnEnable/OnDisable when the object is active.</summary>
        public bool enabled {
            get { return m_Enabled; }
            set { if (m_Enabled == value) return; m_Enabled = value; if (this is MonoBehaviour mb) World.Refresh(mb); }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
    }
}
