using UnityEngine;
using Yurowm.GameCore;

// [[[[[[ handy component as helper for current LEVEL RULE ]]]]]]
public class LevelRuleHelper : MonoBehaviour
{
	// the rule also could be create dynamically, like reading data from somewhere
	// then such object should serve as 'resource holder'
	// for now, just use the object's related variables to record the info of the level rule

	// public variables that defines
	public int[] IconSetIndices = new int[0];

	// current states
	private int mIconSetIndex = -1;
	/// <summary>
	/// Static, so it outlives each instance and carries the previous level's pick into the next
	/// Initialize for the no-repeat rule.
	/// </summary>
	private static int mLastIconSetIndex = -1;
	private int mIconOfIngredient = -1;

	// only one global instance
	public static LevelRuleHelper Current { get { return ALVAVOService.Instance.GetLevelRuleHelper(); } }

	// called when initialized
	public void Initialize(LevelDesign levelSelected, LevelRule rule)
	{
		// only match-3 rules define an icon range

		int iconMin,iconMax;
		if (rule is ExtendedMatchThreeSwapRule)
		{
			var r = ((ExtendedMatchThreeSwapRule)rule);
			iconMin = r.IconRangeMin;
			iconMax = r.IconRangeMax;
		}
		else
		{
			// Non match-three rules collapse to a single slot, so they always get index 0 unless
			// IconSetIndices is empty.
			iconMin = iconMax = 0;
		}

		// clamp the range
		if (iconMin < 0)
			iconMin = 0;

		// With an empty IconSetIndices iconMax becomes -1, then is raised to iconMin, so numIcons
		// is still at least 1.
		if (iconMax >= IconSetIndices.Length)
			iconMax = IconSetIndices.Length - 1;

		// Keeps min <= max, so numIcons is never below 1 after clamping.
		if (iconMax < iconMin)
			iconMax = iconMin;

		// Get the number of Icons
		var numIcons = iconMax - iconMin + 1;	// always minus 1 in between since min <= max

		// no icon set
		if (numIcons <= 0)
		{
			mIconSetIndex = -1;
		}
		// only 1 set
		else if (numIcons == 1)
		{
			// A single slot skips the random draw, so the last pick can repeat here.
			mIconSetIndex = iconMin;
		}
		// Fixed segment
		else if (levelSelected.iconSet >= 0)
		{
			// use the designated number
			mIconSetIndex = levelSelected.iconSet % numIcons + iconMin;
		}
		else
		{
			// random... ensure the selection is different from the last one
			if (mLastIconSetIndex < 0 || mLastIconSetIndex < iconMin || mLastIconSetIndex > iconMax)
			{
				// no previously selected icon. any index will do
				mIconSetIndex = ALVAVOService.RandomRange(numIcons) + iconMin;
			}
			else
			{
				// use a faked index to get use only 'numIcons-1' total numbers. then we could manipulate the value to get the actual icon index
				mIconSetIndex = ALVAVOService.RandomRange(numIcons - 1) + iconMin;

				// maybe the final number needs to be 'shifted', so that we can make sure the selection is different from the last one
				if (mIconSetIndex >= mLastIconSetIndex)
					++mIconSetIndex;	// will always be <= iconMax, since faked number ranged to 'numIcons -1'
			}
		}

		// record the result
		mLastIconSetIndex = mIconSetIndex;

		// user does not specify the target ingredient
		mIconOfIngredient = -1;
    }

    /// <summary>
    /// Returns -1 when no set was chosen, and is only meaningful after Initialize.
    /// </summary>
    public int GetIconSetIndex()
    {
        return mIconSetIndex;
    }

}
