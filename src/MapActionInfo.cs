/*
 * Base for map actions; MapDisplayer casts the action's dialogue, so it must be a MapDialogue.
 */
using UnityEngine;

public abstract class MapActionInfo : ActionInfo
{
	public HorizontalLevelMapDisplayer MapDisplayer => ((MapDialogue) dialogue).MapDisplayer;
}
