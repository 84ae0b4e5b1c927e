// Stand-in for the Unity engine: the base Object with Unity's null, Destroy, Instantiate and Find.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class Object {
        static int s_NextID;
        [NonSerialized] internal int m_InstanceID = ++s_NextID;
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] internal bool m_Dying;
        string m_Name = "";

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value ?? ""; }

        /// <summary>A destroyed object equals null and is false, as in Unity.</summary>
        static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.m_Destroyed; }
        public static implicit operator bool(Object exists) { return IsAlive(exists); }
        public static bool operator ==(Object x, Object y) {
            bool xNull = ReferenceEquals(x, null), yNull = ReferenceEquals(y, null);
            if (xNull && yNull) return true;
            if (yNull) return !IsAlive(x);
            if (xNull) return !IsAlive(y);
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !IsAlive(this); }
        public override int GetHashCode() { return m_InstanceID; }
        public override string ToString() { return IsAlive(this) ? name + " (" + GetType().FullName + ")" : "null"; }

        /// <summary>Removes the object at the end of the frame (OnDisable/OnDestroy run then).</summary>
        public static void Destroy(Object obj) { World.ScheduleDestroy(obj); }

        /// <summary>A copy at the original's world place, without parent.</summary>
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, true); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloner.Clone(original, parent, worldPositionStays); }

        /// <summary>The first live object of the type on an active GameObject.</summary>
        public static T FindObjectOfType<T>() where T : Object {
            foreach (Object o in World.Enumerate(typeof(T), false)) return (T)o;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType<T>(false); }
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object {
            var list = new List<T>();
            foreach (Object o in World.Enumerate(typeof(T), includeInactive)) list.Add((T)o);
            return list.ToArray();
        }
    }

    public class UnityException : Exception {
        public UnityException(string message) : base(message) { }
    }
}
