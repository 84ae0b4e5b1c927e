/*
 * Adds a press-and-release animation flag and an icon range to MatchClickRule.
 */
using UnityEngine;
using Yurowm.GameCore;

public class ExtendedMatchClickRule : MatchClickRule
{
	public bool IsPressAndReleaseAnimation;
	public int IconRangeMin = 0;
	public int IconRangeMax = 1;
}
