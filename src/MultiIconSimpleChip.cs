/*
 * Simple chip that shows an icon chosen per level. LoadIcon clears IconContainer, picks one prefab
 * from Icons by the current level's icon set index and places it with the configured offset and
 * scale. Both setup paths load the icon before the base setup. CopyIcon clones the container under
 * another parent, optionally re-sorting it and making it fully opaque.
 */
using UnityEngine;
using Union.Common;
using Union.Visuals;
using Yurowm.GameCore;

public class MultiIconSimpleChip : SimpleChip
{
	public AnySprite IconContainer;
	private AnySprite icon;

	public AnySprite[] Icons = new AnySprite[0];
	public Vector2 IconOffset = new Vector2();
	public float IconScale = 1f;

	public void LoadIcon()
	{
		// With no icons configured nothing is cleared and the existing icon stays.
		if (Icons.Length <= 0) return;

		// Removes every child of the container, including the previous icon, before the new one is
		// added.
		IconContainer.DestroyChildren();
		if (!IconContainer)
			IconContainer = Toolkit.CreateObject<AnySprite>("Icon", this.transform, false);

		int setIndex = LevelRuleHelper.Current.GetIconSetIndex();
		// The set index wraps over the icons, e.g. set index 4 with three icons selects Icons[1].
		int index = setIndex % Icons.Length;
		icon = Toolkit.InstantiateAndLoad<AnySprite>(Icons[index], IconContainer.transform, false);
		icon.name = "IconReal";

		icon.transform.localPosition = new Vector3(IconOffset.x, IconOffset.y, 0);
		icon.transform.localScale = new Vector3(IconScale, IconScale, 1);
	}

	public void CopyIcon(Transform parent, string sortingLayerName = null, int sortingOrder = -1)
	{
		if (!parent) return;

		if (!IconContainer)
		{
			LoadIcon();
			if (!IconContainer) return;
		}

		AnySprite copy = Toolkit.Instantiate<AnySprite>(IconContainer, parent, false);

		SpriteRenderer[] renderers = copy.GetComponentsInChildren<SpriteRenderer>(true);
		foreach (SpriteRenderer renderer in renderers)
		{
			// Sorting is changed only when both a layer name and a non-negative order are given.
			if (!string.IsNullOrEmpty(sortingLayerName) && sortingOrder >= 0) {
				renderer.sortingLayerName = sortingLayerName;
				renderer.sortingOrder = sortingOrder;
			}

			// Any renderer that is partly transparent in the source becomes fully opaque in the
			// copy.
			if (renderer.color.a < 1f)
				renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, 1f);
		}
	}
	
	public AnySprite GetIcon()
	{
		return icon;
	}

	public override void OnSetupByContentInfo(Slot slot, SlotContent info)
	{
		LoadIcon();
		base.OnSetupByContentInfo(slot, info);
	}

	public override void OnSetup(Slot slot)
	{
		LoadIcon();
		base.OnSetup(slot);
	}
}
