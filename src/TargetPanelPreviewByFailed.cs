/*
 * Returns the base preview's counters unchanged, after asking each one that implements
 * ITargetCounterByFailed to show its failed state when it is not complete.
 */
using UnityEngine;
using System.Collections.Generic;

public class TargetPanelPreviewByFailed : TargetPanelPreview {

	public override List<TargetCounter> EmitCounters() {
		var r = base.EmitCounters();
		foreach (var counter in r) {
			if (counter is ITargetCounterByFailed) {
				((ITargetCounterByFailed) counter).ShowFailedIfNotComplete();
			}
		}
		return r;
	}
}
