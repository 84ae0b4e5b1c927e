/*
 * A bonus whose logic only waits 0.05 seconds and then reports itself complete at once.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Yurowm.GameCore;

public class EvolveChipBonus : CompleteBonus, IDefault
{
	internal override IEnumerator Logic()
	{
		yield return new WaitForSeconds(0.05f);
	}

	internal override bool IsComplete()
	{
		return true;
	}
}
