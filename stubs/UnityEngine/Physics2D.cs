// Stand-in for the Unity engine: 2D colliders and Physics2D queries (point queries, polygon overlap).
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class Collider2D : Behaviour {
        internal static readonly List<Collider2D> s_All = new List<Collider2D>();
        [field: SerializeField] public bool isTrigger { get; set; }

        internal override void OnAttached() { s_All.Add(this); }
        internal override void OnDetached() { s_All.Remove(this); }

        /// <summary>The outline in world space (x, y); empty when the collider has no shape.</summary>
        internal virtual Vector2[] WorldShape() { return new Vector2[0]; }
        internal bool InSimulation { get { return !m_Destroyed && enabled && m_GameObject.activeInHierarchy; } }
    }

    public sealed class PolygonCollider2D : Collider2D {
        [SerializeField] Vector2[] m_Points = new Vector2[0];

        /// <summary>Added to an object showing a sprite, the shape is the sprite's outline (its bounds), as Unity generates it.</summary>
        internal override void OnAttached() {
            base.OnAttached();
            Sprite sprite = m_GameObject.GetComponent<SpriteRenderer>()?.sprite;
            // Without a SpriteRenderer or sprite the points stay empty here, so the collider
            // matches no query, while Unity gives such a collider a default pentagon shape.
            if (sprite == null) return;
            Bounds b = sprite.bounds;
            // The outline here is always the sprite's bounding rectangle, while Unity traces the
            // sprite's physics shape, which follows its opaque pixels, so a non-rectangular sprite
            // gets a tighter polygon there.
            m_Points = new[] { new Vector2(b.min.x, b.min.y), new Vector2(b.min.x, b.max.y), new Vector2(b.max.x, b.max.y), new Vector2(b.max.x, b.min.y) };
        }
        /// <summary>The outline in local space.</summary>
        public Vector2[] points { get { return (Vector2[])m_Points.Clone(); } set { m_Points = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }
        internal override Vector2[] WorldShape() {
            var w = new Vector2[m_Points.Length];
            Transform t = transform;
            for (int i = 0; i < w.Length; i++) w[i] = t.TransformPoint(m_Points[i]);
            return w;
        }
    }

    public struct RaycastHit2D {
        Collider2D m_Collider;
        internal RaycastHit2D(Collider2D collider) { m_Collider = collider; }
        public Collider2D collider { get { return m_Collider; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public struct ContactFilter2D {
        public bool useTriggers;
        public bool useLayerMask;
        public bool useDepth;
        public LayerMask layerMask;
        public float minDepth;
        public float maxDepth;
        public void SetLayerMask(LayerMask layerMask) { this.layerMask = layerMask; useLayerMask = true; }
        public void SetDepth(float minDepth, float maxDepth) { this.minDepth = minDepth; this.maxDepth = maxDepth; useDepth = true; }
    }

    public static class Physics2D {
        public const int DefaultRaycastLayers = -5;

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) {
            return Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers, float.NegativeInfinity);
        }

        /// <summary>A point query (every caller passes a zero direction; no ray is cast): the front-most (lowest z) collider holding origin.
        /// Every object is on the Default layer (0).</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth) {
            // A non-zero direction throws here, where Unity casts a ray along it, and distance is
            // never read.
            if (direction != Vector2.zero) throw new NotSupportedException("Only point queries (a zero direction) are supported.");
            if ((layerMask & 1) == 0) return default;
            Collider2D best = null;
            foreach (Collider2D c in Candidates()) {
                float z = c.transform.position.z;
                if (z >= minDepth && Geometry.Contains(c.WorldShape(), origin) && (best == null || z < best.transform.position.z)) best = c;
            }
            return new RaycastHit2D(best);
        }

        /// <summary>Colliders overlapping the collider's polygon that pass the filter (triggers, layer mask of the Default layer, depth); returns how many were written.</summary>
        public static int OverlapCollider(Collider2D collider, ContactFilter2D contactFilter, Collider2D[] results) {
            if (collider == null || !collider.InSimulation) return 0;
            Vector2[] shape = collider.WorldShape();
            int n = 0;
            foreach (Collider2D c in Candidates()) {
                if (n >= results.Length) break;
                if (c == collider) continue;
                if (!contactFilter.useTriggers && c.isTrigger) continue;
                if (contactFilter.useLayerMask && (contactFilter.layerMask & 1) == 0) continue;
                if (contactFilter.useDepth) {
                    float z = c.transform.position.z;
                    if (z < contactFilter.minDepth || z > contactFilter.maxDepth) continue;
                }
                if (Geometry.Overlap(shape, c.WorldShape())) results[n++] = c;
            }
            return n;
        }

        static List<Collider2D> Candidates() { return Collider2D.s_All.FindAll(c => c.InSimulation); }
    }

    /// <summary>Polygon tests used by the 2D queries; edges and corners count as inside.</summary>
    static class Geometry {
        internal static bool Contains(Vector2[] poly, Vector2 p) {
            int n = poly.Length;
            if (n < 3) return false;
            bool inside = false;
            for (int i = 0, j = n - 1; i < n; j = i++) {
                Vector2 a = poly[i], b = poly[j];
                if (OnSegment(a, b, p)) return true;
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            return inside;
        }

        static float Cross(Vector2 o, Vector2 a, Vector2 b) { return (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x); }
        const float Eps = 1e-6f;

        static bool OnSegment(Vector2 a, Vector2 b, Vector2 p) {
            return Math.Abs(Cross(a, b, p)) <= Eps * Math.Max(1f, (b - a).magnitude)
                && p.x >= Math.Min(a.x, b.x) - Eps && p.x <= Math.Max(a.x, b.x) + Eps && p.y >= Math.Min(a.y, b.y) - Eps && p.y <= Math.Max(a.y, b.y) + Eps;
        }

        static bool SegmentsIntersect(Vector2 a, Vector2 b, Vector2 c, Vector2 d) {
            float d1 = Cross(c, d, a), d2 = Cross(c, d, b), d3 = Cross(a, b, c), d4 = Cross(a, b, d);
            if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0))) return true;
            return OnSegment(c, d, a) || OnSegment(c, d, b) || OnSegment(a, b, c) || OnSegment(a, b, d);
        }

        internal static bool Overlap(Vector2[] p, Vector2[] q) {
            if (p.Length < 3 || q.Length < 3) return false;
            for (int i = 0; i < p.Length; i++)
                for (int j = 0; j < q.Length; j++)
                    if (SegmentsIntersect(p[i], p[(i + 1) % p.Length], q[j], q[(j + 1) % q.Length])) return true;
            return Contains(q, p[0]) || Contains(p, q[0]);
        }
    }
}
