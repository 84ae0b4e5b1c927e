/*
 * Dialogue action that limits which board slots are interactive by setting Slot.interactive.
 * OnDialogueStart sets an empty list. Logic then assigns either the configured slots or null when
 * disable is set. OnDialogueComplete sets it back to null.
 */
using UnityEngine;
using System.Xml.Linq;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Yurowm.GameCore;

public class ActionLimitInteraction : ActionInfo {
	
	public bool disable = false;
	public List<int2> slots = new List<int2>();
	
	public override IEnumerator Logic() {
		if (SessionInfo.current.rule is MatchPairEvolveRule) 
			slots = ((MatchPairEvolveRule) SessionInfo.current.rule).FindMatchingSlots(true, true, slots);
		if (disable)
			Slot.interactive = null;
		else
			Slot.interactive = new List<int2>(slots);
		yield break;
	}
	
	public override void Deserialize(XElement xml) {
		var sl = xml.Attribute("slots");
		if (sl != null)
			slots = sl.Value.Split(';').Select(x => int2.Parse(x)).ToList();
		sl = xml.Attribute("disable");
		if (sl != null)
			disable = sl.Value == "1";
	}
	
	public override void Serialize(XElement xml) {
		if (slots.Count > 0)
			xml.Add(new XAttribute("slots", string.Join(";", slots.Select(x => x.ToString()).ToArray())));
		xml.Add(new XAttribute("disable", disable ? 1 : 0));
	}
	
	public override void OnDialogueStart() {
		Slot.interactive = new List<int2>();
	}
	
	public override void OnDialogueComplete() {
		Slot.interactive = null;
	}
}
