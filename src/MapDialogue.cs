/*
 * Map dialogue that is always showable, stores the map displayer passed to SetMapDisplayer, and
 * activates its optional fader before the base setup runs.
 */
using UnityEngine;
using Union.Common;
using Union.Visuals;

[RequireComponent(typeof(ContentAnimator))]
public class MapDialogue : ALVAVODialogue
{
	public StoryFader Fader;
	
	public HorizontalLevelMapDisplayer MapDisplayer { get; private set; }

	public void SetMapDisplayer(HorizontalLevelMapDisplayer mapDisplayer)
	{
		MapDisplayer = mapDisplayer;
	}

	public override bool IsShowable()
	{
		return true;
	}

	public override void Setup(ILevelExtension.LevelExtensionInfo info)
	{
		if (Fader != null)
			Fader.gameObject.SetActive(true);

		base.Setup(info);
	}
}
