// Stand-in for the Unity engine: RectTransform (anchors, size, pivot) for UI layout.
namespace UnityEngine {
    /// <summary>The local position follows the anchors in the parent's rect; rect is sized by the anchors and sizeDelta.</summary>
    public sealed class RectTransform : Transform {
        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchoredPosition;
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f); // Unity's default; nothing here changes it

        internal RectTransform() { }

        Rect ParentRect { get { return m_Parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f); } }
        Vector2 AnchorReference {
            get {
                Rect pr = ParentRect;
                Vector2 min = pr.min + Vector2.Scale(pr.size, m_AnchorMin), max = pr.min + Vector2.Scale(pr.size, m_AnchorMax);
                return min + Vector2.Scale(max - min, m_Pivot);
            }
        }

        internal override Vector3 GetLocalPosition() { Vector2 p = AnchorReference + m_AnchoredPosition; return new Vector3(p.x, p.y, m_LocalPosition.z); }
        internal override void SetLocalPosition(Vector3 value) { m_AnchoredPosition = (Vector2)value - AnchorReference; m_LocalPosition = new Vector3(0f, 0f, value.z); }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

        /// <summary>The rect in local space: the anchored part of the parent's rect plus sizeDelta, placed by the pivot.</summary>
        public Rect rect {
            get {
                Vector2 size = Vector2.Scale(ParentRect.size, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-Vector2.Scale(m_Pivot, size), size);
            }
        }

        /// <summary>World corners: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray) {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }
    }
}
