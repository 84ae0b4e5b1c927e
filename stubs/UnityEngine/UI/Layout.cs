// Stand-in for the Unity engine: UI layout groups and the layout rebuilder.
using System.Collections.Generic;

namespace UnityEngine.UI {
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : EventSystems.UIBehaviour {
        internal static readonly List<LayoutGroup> s_All = new List<LayoutGroup>();
        internal override void OnAttached() { s_All.Add(this); }
        internal override void OnDetached() { s_All.Remove(this); }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        /// <summary>The active RectTransform children, in order.</summary>
        internal List<RectTransform> RectChildren() {
            var list = new List<RectTransform>();
            foreach (Transform t in transform.m_Children) if (t is RectTransform rt && t.m_GameObject.activeInHierarchy) list.Add(rt);
            return list;
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { }

    /// <summary>Stacks its active children from the top down (upper alignment, no padding or spacing).</summary>
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup {
        public override void SetLayoutHorizontal() { }
        public override void SetLayoutVertical() {
            float y = 0f;
            foreach (RectTransform child in RectChildren()) {
                float h = child.rect.height;
                child.anchorMin = new Vector2(child.anchorMin.x, 1f);
                child.anchorMax = new Vector2(child.anchorMax.x, 1f);
                child.sizeDelta = new Vector2(child.sizeDelta.x, h);
                child.anchoredPosition = new Vector2(child.anchoredPosition.x, -y - h * 0.5f);
                y += h;
            }
        }
    }

    public static class LayoutRebuilder {
        /// <summary>Runs the layout passes of the active layout groups under the root: inputs bottom-up, then placement top-down.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) {
            var groups = new List<LayoutGroup>();
            foreach (LayoutGroup g in layoutRoot.GetComponentsInChildren<LayoutGroup>()) if (g.enabled) groups.Add(g);
            for (int i = groups.Count - 1; i >= 0; i--) groups[i].CalculateLayoutInputHorizontal();
            foreach (LayoutGroup g in groups) g.SetLayoutHorizontal();
            for (int i = groups.Count - 1; i >= 0; i--) groups[i].CalculateLayoutInputVertical();
            foreach (LayoutGroup g in groups) g.SetLayoutVertical();
        }

        /// <summary>Once a frame, as the canvas updates before rendering: every active layout group without one above it.</summary>
        internal static void RebuildAll() {
            foreach (LayoutGroup g in LayoutGroup.s_All.ToArray()) {
                if (g.m_Destroyed || !g.isActiveAndEnabled || !(g.transform is RectTransform rt)) continue;
                Transform p = g.transform.m_Parent;
                while (p != null && p.m_GameObject.GetComponent<LayoutGroup>() == null) p = p.m_Parent;
                if (p == null) ForceRebuildLayoutImmediate(rt);
            }
        }
    }
}
