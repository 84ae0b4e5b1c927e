/*
 * Collection effect that takes an EvolveChip's own icons instead of the default item display,
 * placing copies under this effect's icon transform with its sorting layer and order; any other
 * item falls back to the base behaviour.
 */
using UnityEngine;

public class EvolveChipCollectionEffect : CollectionEffect
{
	public override void SetItem(ISlotContent item, ItemColor color = ItemColor.Unknown)
	{
		MonoBehaviour mb = item as MonoBehaviour;

		if (mb is EvolveChip)
        {
			EvolveChip chip = (EvolveChip)mb;
			chip.CopyIcon(this, icon.transform, icon.sortingLayerName, icon.sortingOrder);
			chip.KillIcons();
			icon.enabled = false;
        }
		else
			base.SetItem(item, color);
	}
}
