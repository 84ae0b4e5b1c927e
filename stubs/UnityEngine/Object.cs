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

        public int GetInstanceID() { return m_InstanceID; }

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
        public override bool Equals(object other) {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object)) return false;
            return this == o;
        }
        public override int GetHashCode() { return m_InstanceID; }
        public override string ToString() { return IsAlive(this) ? name + " (" + GetType().FullName + ")" : "null"; }

        /// <summary>Removes the object at the end of the frame (OnDisable/OnDestroy run then).</summary>
        public static void Destroy(Object obj) { World.ScheduleDestroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { World.ScheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { World.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false, true); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloner.Clone(original, parent, worldPositionStays, false); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Instantiate(original, position, rotation, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object {
            T copy = (T)Cloner.Clone(original, parent, false, false, true, position, rotation);
            return copy;
        }
        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false, true); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false, false); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Cloner.Clone(original, parent, instantiateInWorldSpace, false); }

        /// <summary>The first live object of the type on an active GameObject (or any live non-scene object).</summary>
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) {
            foreach (Object o in World.Enumerate(type, false)) return o;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType<T>(false); }
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object {
            var list = new List<T>();
            foreach (Object o in World.Enumerate(typeof(T), includeInactive)) list.Add((T)o);
            return list.ToArray();
        }
        public static Object[] FindObjectsOfType(Type type) { return new List<Object>(World.Enumerate(type, false)).ToArray(); }
    }

    public class UnityException : Exception {
        public UnityException() : base("A Unity Runtime error occurred!") { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception innerException) : base(message, innerException) { }
    }
}
