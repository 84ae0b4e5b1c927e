// Stand-in for the match-three kit's Yurowm.GameCore.Utils: shared helpers and extension methods.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Yurowm.GameCore {
    /// <summary>Kit helpers: sides, checksum, collection and transform extensions.</summary>
    public static class Utils {
        /// <summary>The four straight sides.</summary>
        public static Side[] straightSides = { Side.TOP, Side.RIGHT, Side.BOTTOM, Side.LEFT };

        /// <summary>Checksum of a string, the same in every run.</summary>
        public static int CheckSum(string data) {
            unchecked {
                int sum = 17;
                foreach (char c in data)
                    sum = sum * 31 + c;
                return sum;
            }
        }

        /// <summary>A new instance of the class of that name (kit or game) deriving from T; throws when there is none.</summary>
        internal static T Create<T>(string name) {
            Type type = typeof(T).Assembly.GetType(name);
            if (type == null || type.IsAbstract || !typeof(T).IsAssignableFrom(type))
                throw new InvalidOperationException("No " + typeof(T).Name + " named " + name);
            return (T)Activator.CreateInstance(type);
        }

        /// <summary>Angle of a vector in degrees, counter-clockwise from the x axis.</summary>
        public static float Angle(Vector2 v) {
            return Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
        }

        public static Vector2 To2D(Vector3 v) {
            return new Vector2(v.x, v.y);
        }

        /// <summary>A random element; default when the collection is empty.</summary>
        public static T GetRandom<T>(this ICollection<T> collection) {
            if (collection == null || collection.Count == 0) return default(T);
            return collection.ElementAt(URandom.main.Range(0, collection.Count - 1));
        }

        /// <summary>The first element with the largest selector value; default when empty.</summary>
        public static T GetMax<T>(this IEnumerable<T> collection, Func<T, int> selector) {
            T best = default(T);
            bool found = false;
            int max = 0;
            foreach (T item in collection) {
                int value = selector(item);
                if (!found || value > max) {
                    best = item;
                    max = value;
                    found = true;
                }
            }
            return best;
        }

        /// <summary>The value of the key, or default when it is missing.</summary>
        public static V Get<K, V>(this Dictionary<K, V> dictionary, K key) {
            V value;
            if (key != null && dictionary.TryGetValue(key, out value)) return value;
            return default(V);
        }

        public static bool Contains<T>(this IEnumerable<T> collection, Func<T, bool> predicate) {
            return collection.Any(predicate);
        }

        /// <summary>The transform and its children: all levels when all is set, else the direct ones.</summary>
        public static IEnumerable<Transform> AndAllChild(this Transform transform, bool all) {
            yield return transform;
            for (int i = 0; i < transform.childCount; i++) {
                Transform child = transform.GetChild(i);
                if (all) {
                    foreach (Transform t in child.AndAllChild(true))
                        yield return t;
                } else
                    yield return child;
            }
        }

        public static void DestroyChilds(this Transform transform) {
            for (int i = transform.childCount - 1; i >= 0; i--)
                UnityEngine.Object.Destroy(transform.GetChild(i).gameObject);
        }

        public static RectTransform rect(this Transform transform) {
            return transform as RectTransform;
        }

        /// <summary>Local position zero, no rotation, scale one.</summary>
        public static void Reset(this Transform transform) {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }

        public static void ResetTransform(this Transform transform) {
            transform.Reset();
        }

        public static void SetParentAndReset(this Transform transform, Transform parent) {
            transform.SetParent(parent, false);
            transform.Reset();
        }

        /// <summary>Gives the content a new colour and recolours its SetSpriteColor parts.</summary>
        public static void Repaint(this IColored colored, ItemColor color) {
            colored.color = color;
            Component component = colored as Component;
            if (component)
                foreach (SetSpriteColor painter in component.GetComponentsInChildren<SetSpriteColor>(true))
                    painter.SetColor(color);
        }
    }
}
