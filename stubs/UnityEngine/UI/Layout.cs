// Stand-in for the Unity engine: UI layout groups and the layout rebuilder.
using System.Collections.Generic;

namespace UnityEngine.UI {
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : EventSystems.UIBehaviour {
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();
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
    }
}
