/*
 * Ingredient chip showing one icon from Icons. When the session has a MultiIconIngredientsGoal,
 * its iconIndex picks the icon, wrapped by the array length; otherwise the pick is random.
 * LoadIcon runs on both kinds of setup and places the icon under IconContainer with the set offset
 * and scale. CopyIcon clones the whole container onto another transform and can force one sorting
 * layer and order on its sprite renderers.
 */
using Yurowm.GameCore;
using UnityEngine;
using Union;
using Union.Common;
using Union.Visuals;

public class MultiIconIngredientChip : IngredientChip, INeedToBeSetup {
    public Union.Visuals.AnySprite[] Icons = new Union.Visuals.AnySprite[0];
    public Union.Visuals.AnySprite IconContainer;
    public Vector2 IconOffset = new Vector2();
    public float IconScale = 1f;
    AnySprite icon;

    public void LoadIcon() {
        // With no icons nothing is built, so CopyIcon on a chip without a container copies
        // nothing.
        if (Icons.Length <= 0) return;

        // Earlier children are removed so that a repeated setup replaces the icon instead of
        // stacking a second one.
        Toolkit.DestroyChildren(IconContainer);
        if (IconContainer == null)
            IconContainer = Toolkit.CreateObject<Union.Visuals.AnySprite>("Icon", transform, false);


        Union.Visuals.AnySprite anyIcon;
        var goal = SessionInfo.current.GetGoal<MultiIconIngredientsGoal>();
        if (goal != null)
            anyIcon = Icons[goal.iconIndex % Icons.Length];
        else
            anyIcon = Icons.GetRandom();

        icon = Toolkit.InstantiateAndLoad<Union.Visuals.AnySprite>(
            anyIcon,
            IconContainer.transform,
            false);

        icon.name = "IconReal";
        icon.transform.localPosition = new Vector3(IconOffset.x, IconOffset.y, 0);
        icon.transform.localScale = new Vector3(IconScale, IconScale, 1);

    }

    public void CopyIcon(Transform parent, string sortingLayerName = null, int sortingOrder = -1) {
        if (parent == null) return;
        if (IconContainer == null) {
            // The container is built on demand, so copying works even if setup has not run yet.
            this.LoadIcon();
            if (IconContainer == null) return;
        }
        var i = Union.Common.Toolkit.Instantiate(IconContainer, parent, false);
        // Sorting is only overridden when a layer name is given and the order is not negative. The
        // default of -1 keeps the copied renderers' own settings.
        if (!string.IsNullOrEmpty(sortingLayerName) && sortingOrder >= 0) {
            var renderers = i.GetComponentsInChildren<SpriteRenderer>(true);
            foreach (var r in renderers) {
                r.sortingLayerName = sortingLayerName;
                r.sortingOrder = sortingOrder;
            }
        }
    }

    public Union.Visuals.AnySprite GetIcon() {
        return icon;
    }

    public void OnSetupByContentInfo(Slot slot, SlotContent info) {
        LoadIcon();
    }

    public void OnSetup(Slot slot) {
        LoadIcon();
    }
}
