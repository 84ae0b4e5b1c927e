/*
 * Collection effect that, for MultiIconSimpleChip items, shows a copy of the chip's icon on
 * iconReal, or on icon when iconReal is null, using the target's sorting, then hides that target's
 * own renderer; other items use the base behaviour.
 */
using UnityEngine;
using Union.Visuals;

public class MultiIconCollectionEffect : CollectionEffect
{
	public override void SetItem(ISlotContent item, ItemColor color = ItemColor.Unknown)
	{
		if (item is MultiIconSimpleChip)
		{
			MultiIconSimpleChip chip = (MultiIconSimpleChip)item;
			var target = iconReal != null ? iconReal : icon;
			chip.CopyIcon(target.transform, target.sortingLayerName, target.sortingOrder);
			target.enabled = false;
		}
		else
			base.SetItem(item, color);
	}
}
