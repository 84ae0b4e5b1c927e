// Stand-in for the Unity engine: transforms and their hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class Transform : Component, IEnumerable {
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        internal virtual Vector3 GetLocalPosition() { return m_LocalPosition; }
        internal virtual void SetLocalPosition(Vector3 value) { m_LocalPosition = value; }

        public Vector3 localPosition { get { return GetLocalPosition(); } set { SetLocalPosition(value); } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 position {
            get { return m_Parent == null ? GetLocalPosition() : m_Parent.TransformPoint(GetLocalPosition()); }
            set { SetLocalPosition(m_Parent == null ? value : m_Parent.InverseTransformPoint(value)); }
        }
        public Quaternion rotation {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }
        /// <summary>World scale (the product of the local scales up the parent chain).</summary>
        public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }

        public Vector3 TransformPoint(Vector3 position) {
            Vector3 p = GetLocalPosition() + m_LocalRotation * Vector3.Scale(m_LocalScale, position);
            return m_Parent == null ? p : m_Parent.TransformPoint(p);
        }
        public Vector3 InverseTransformPoint(Vector3 position) {
            Vector3 p = m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
            return Divide(Quaternion.Inverse(m_LocalRotation) * (p - GetLocalPosition()), m_LocalScale);
        }

        static Vector3 Divide(Vector3 a, Vector3 b) {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }

        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index) {
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }

        /// <summary>A child by name, or by a path "a/b".</summary>
        public Transform Find(string n) {
            Transform t = this;
            foreach (string part in n.Split('/')) {
                t = t.m_Children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetParent(Transform parent) { SetParent(parent, true); }
        /// <summary>Moves under the parent; with worldPositionStays the world position, rotation and scale are kept.</summary>
        public void SetParent(Transform parent, bool worldPositionStays) {
            if (parent == this || (parent != null && parent.IsChildOf(this))) {
                Debug.LogError("Cannot set the parent of '" + name + "' to itself or to one of its children.");
                return;
            }
            if (parent == m_Parent) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool wasActive = m_GameObject.activeInHierarchy;
            Link(parent);
            if (worldPositionStays) {
                rotation = wr;
                position = wp;
                localScale = parent == null ? ws : Divide(ws, parent.lossyScale);
            }
            if (wasActive != m_GameObject.activeInHierarchy) World.RefreshHierarchy(m_GameObject);
        }

        /// <summary>Puts the transform last under the parent (or among the roots) without changing local values.</summary>
        internal void Link(Transform parent) {
            Unlink();
            m_Parent = parent;
            if (parent == null) World.s_Roots.Add(this);
            else parent.m_Children.Add(this);
        }

        internal void Unlink() {
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            else World.s_Roots.Remove(this);
            m_Parent = null;
        }

        /// <summary>Swaps this transform for another (Transform to RectTransform), keeping place, children and local values.</summary>
        internal void ReplaceWith(Transform other) {
            GameObject go = m_GameObject;
            other.m_GameObject = go;
            other.m_LocalRotation = m_LocalRotation;
            other.m_LocalScale = m_LocalScale;
            other.m_Parent = m_Parent;
            List<Transform> siblings = m_Parent != null ? m_Parent.m_Children : World.s_Roots;
            siblings[siblings.IndexOf(this)] = other;
            other.m_Children.AddRange(m_Children);
            foreach (Transform c in m_Children) c.m_Parent = other;
            m_Children.Clear();
            go.m_Components[go.m_Components.IndexOf(this)] = other;
            go.m_Transform = other;
            other.SetLocalPosition(GetLocalPosition());
            m_Destroyed = true;
        }

        public bool IsChildOf(Transform parent) {
            for (Transform t = this; t != null; t = t.m_Parent) if (t == parent) return true;
            return false;
        }

        /// <summary>
        /// This enumerates a snapshot, so reparenting or destroying children inside a foreach still
        /// visits each original child. Unity's enumerator walks live child indices, so detaching
        /// children in the loop skips every other one.
        /// </summary>
        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

        internal IEnumerable<Transform> SelfAndDescendants(bool includeInactive = true) {
            if (!includeInactive && !m_GameObject.m_ActiveSelf) yield break;
            yield return this;
            foreach (Transform c in m_Children.ToArray())
                foreach (Transform d in c.SelfAndDescendants(includeInactive)) yield return d;
        }
    }
}
