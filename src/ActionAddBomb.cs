/*
 * Dialogue action that drops copies of one chip prefab onto a list of board slots, one slot at a
 * time with a pause between placements. Logic runs as a coroutine, while Deserialize and Serialize
 * share one attribute format: the prefab name plus the slot coordinates joined with ';'.
 */
using UnityEngine;
using System.Xml.Linq;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Yurowm.GameCore;

public class ActionAddBomb : ActionInfo {

	public IChip prefab;
	public List<int2> slots = new List<int2>();
	
	public override IEnumerator Logic() {
		if (prefab == null)
			yield break;
		// A coordinate missing from Slot.all is skipped, so one stale slot does not stop the
		// placements after it.
		foreach (var slot in slots) {
			if (!Slot.all.ContainsKey(slot))
				continue;
			MonoBehaviourAssistant<FieldAssistant>.main.Add(prefab, slot);
			// Skipping only shortens each pause from 0.2s to 0.02s; every remaining bomb is still
			// placed.
			yield return new WaitForSeconds(IsSkipped() ? 0.02f : 0.2f);
		}
	}
	
	public override void Deserialize(XElement xml) {
		var pref = xml.Attribute("prefab");
		if (pref != null) 
			prefab = Content.GetPrefab<IChip>(pref.Value);
		
		var sl = xml.Attribute("slots");
		if (sl != null)
			slots = sl.Value.Split(';').Select(x => int2.Parse(x)).ToList();
	}
	
	public override void Serialize(XElement xml) {
		if (prefab != null)
			xml.Add(new XAttribute("prefab", prefab.name));
		if (slots.Count > 0)
			xml.Add(new XAttribute("slots", string.Join(";", slots.Select(x => x.ToString()).ToArray())));
	}
	
	public override string GetDetails() {
		// With no prefab and three slots this gives "N/A x3".
		return string.Format("{0} x{1}", prefab ? prefab.name : "N/A", slots.Count);
	}
}
