/*
 * Colored node bomb that can be clicked and shows an icon chosen per level. LoadIcon picks one
 * prefab from Icons by the current level's icon set index, creates IconContainer when needed and
 * replaces the previous icon under it. Both setup paths load the icon before the base setup runs.
 * CopyIcon clones the whole container under another parent for use elsewhere.
 */
using UnityEngine;
using Union.Common;
using Union.Visuals;
using Yurowm.GameCore;

public class ClickableColoredNodeBomb : ColoredNodeBomb, IClickableChip, INeedToBeSetup
{
	public AnySprite IconContainer;
	private AnySprite icon;

	public AnySprite[] Icons = new AnySprite[0];
	public Vector2 IconOffset = new Vector2();
	public float IconScale = 1f;

	public void LoadIcon()
	{
		// With no icons configured the method returns early and any existing icon is kept.
		if (Icons.Length <= 0) return;

		icon = Toolkit.Destroy<AnySprite>(icon);
		if (!IconContainer)
		{
			IconContainer = Toolkit.CreateObject<AnySprite>("Icon", this.transform, false);
		}

		int setIndex = LevelRuleHelper.Current.GetIconSetIndex();
		// The set index wraps over the available icons, e.g. set index 5 with three icons selects
		// Icons[2].
		int index = setIndex % Icons.Length;
		icon = Toolkit.InstantiateAndLoad<AnySprite>(Icons[index], IconContainer.transform, false);
		icon.name = "IconReal";

		icon.transform.localPosition = new Vector3(IconOffset.x, IconOffset.y, 0);
		icon.transform.localScale = new Vector3(IconScale, IconScale, 1);
	}

	public void CopyIcon(Transform parent, string sortingLayerName = null, int sortingOrder = -1)
	{
		if (!parent) return;

		// A missing container triggers a load; if Icons is empty it is still missing and no copy
		// is made.
		if (!IconContainer)
		{
			LoadIcon();
			if (!IconContainer) return;
		}

		AnySprite copy = Toolkit.Instantiate<AnySprite>(IconContainer, parent, false);

		// Sorting is changed only when both a layer name and a non-negative order are given;
		// otherwise the copy keeps the sorting of the source.
		if (string.IsNullOrEmpty(sortingLayerName) || sortingOrder < 0) return;
		
		SpriteRenderer[] renderers = copy.GetComponentsInChildren<SpriteRenderer>(true);
		foreach (SpriteRenderer renderer in renderers)
		{
			renderer.sortingLayerName = sortingLayerName;
			renderer.sortingOrder = sortingOrder;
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
    public bool IsClickable()
    {
        return true;
    }

    public int GetPotential()
    {
		// Fixed potential, independent of board position.
		return 10;
    }
}
