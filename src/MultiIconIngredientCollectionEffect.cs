/*
 * Collection effect for multi-icon ingredients: it copies the chip's icon onto its own icon's
 * layer and order, then hides its own icon.
 */
using UnityEngine;

public class MultiIconIngredientCollectionEffect : CollectionEffect {
    public override void SetItem(ISlotContent item, ItemColor color = ItemColor.Unknown) {
        if (item is MultiIconIngredientChip) {
            var chip = (MultiIconIngredientChip)item;
            chip.CopyIcon(icon.transform, icon.sortingLayerName, icon.sortingOrder);
            icon.enabled = false;
        } else
            base.SetItem(item, color);
    }
}
