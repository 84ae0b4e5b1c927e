// Stand-in for the Unity engine: Instantiate's copy of objects and whole hierarchies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
    /// <summary>Copies a hierarchy: each component gets what Unity serializes (public and [SerializeField] fields); references into the copied hierarchy are remapped to the copies.</summary>
    static class Cloner {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays) {
            if (ReferenceEquals(original, null) || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.m_GameObject;
            if (srcRoot == null) {
                var copy = (Object)Create(original.GetType());
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject dstRoot = CopyStructure(srcRoot, map);
            foreach (var pair in map) if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            dstRoot.name = srcRoot.name + "(Clone)";

            Transform src = srcRoot.m_Transform, dst = dstRoot.m_Transform;
            dst.Link(parent);
            if (worldPositionStays) {
                dst.rotation = src.rotation;
                dst.position = src.position;
                if (parent != null) dst.localScale = Vector3.Scale(src.lossyScale, new Vector3(1f / NonZero(parent.lossyScale.x), 1f / NonZero(parent.lossyScale.y), 1f / NonZero(parent.lossyScale.z)));
            }
            if (dstRoot.activeInHierarchy) World.RefreshHierarchy(dstRoot);
            return map[original];
        }

        static float NonZero(float f) { return f == 0f ? 1f : f; }

        static GameObject CopyStructure(GameObject src, Dictionary<Object, Object> map) {
            var dst = new GameObject(src.name, false) { m_ActiveSelf = src.m_ActiveSelf, m_Tag = src.m_Tag };
            map[src] = dst;
            foreach (Component c in src.m_Components) {
                if (c.m_Destroyed) continue;
                var copy = (Component)Create(c.GetType());
                map[c] = copy;
                World.Attach(dst, copy);
            }
            foreach (Transform child in src.m_Transform.m_Children) {
                if (child.m_Destroyed) continue;
                GameObject childCopy = CopyStructure(child.m_GameObject, map);
                childCopy.m_Transform.Link(dst.m_Transform);
            }
            return dst;
        }

        static object Create(Type type) {
            try { return Activator.CreateInstance(type, true); } catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(type); }
        }

        static FieldInfo[] Fields(Type type) {
            if (s_Fields.TryGetValue(type, out FieldInfo[] fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && Serializable(f.FieldType)) list.Add(f);
            return s_Fields[type] = list.ToArray();
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0) {
            foreach (FieldInfo f in Fields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        /// <summary>What Unity can serialize: values, strings, Unity objects, [Serializable] classes, and arrays/lists of them.</summary>
        static bool Serializable(Type t) {
            // Every value type passes this test here, custom structs without [Serializable]
            // included, so their values are carried into the copy; Unity serializes a custom
            // struct only when it is marked [Serializable], so its clone does not get them.
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Nested collections such as int[][] or List<List<int>> pass this test and are copied
            // here, while Unity does not serialize nested arrays or lists, so its clone does not
            // carry them.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
        }

        /// <summary>Unity objects remapped into the copy; lists, arrays and [Serializable] classes copied anew.</summary>
        static object CopyValue(object v, Dictionary<Object, Object> map, int depth) {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object copy) ? copy : o;
            Type type = v.GetType();
            if (type.IsValueType || v is string) return v;
            if (depth > 10) return null;
            if (v is Array arr) {
                Array a = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) a.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return a;
            }
            if (v is IList list) {
                var l = (IList)Activator.CreateInstance(type);
                foreach (object item in list) l.Add(CopyValue(item, map, depth + 1));
                return l;
            }
            object c = Create(type);
            CopyFields(v, c, map, depth + 1);
            return c;
        }
    }
}
