/*
 * Dialogue action that shows a DialogueHelper highlight over a set of slots. Before emitting a new
 * helper, it stops any active one. The new helper gets its looping mode, loop time, circle radius
 * and autohide flag from this action's fields. Each of these settings is saved to and loaded from
 * its own XML attribute.
 */
using UnityEngine;
using System.Xml.Linq;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using Yurowm.GameCore;

public class ActionHelper : ActionInfo {
	
	public DialogueHelper.LoopingMode looping;
	public float loopTime;
	public float circleRadius;
	public List<int2> slots = new List<int2>();
	public bool autohide = true;
	
	public override IEnumerator Logic() {
		// When skipped, the active helper is stopped and no new helper is shown.
		if (IsSkipped()) {
			DialogueHelper.StopActive();
			yield break;
		}
		
		DialogueHelper handler = null;
		DialogueHelper.StopActive();
		
		// An empty slot list leaves only the StopActive call above, so the step acts as a hide.
		if (slots.Count > 0) {
			handler = Content.Emit<DialogueHelper>();
			handler.transform.SetParent(MonoBehaviourAssistant<FieldAssistant>.main.sceneFolder);
			
			handler.loopingMode = looping;
			handler.autohide = autohide;
			handler.loopTime = loopTime;
			handler.circleRadius = circleRadius;

			// Show runs as a coroutine on the helper itself, so Logic finishes at once and does
			// not wait for the highlight.
			handler.StartCoroutine(handler.Show(slots));
		}
	}

	public override void Deserialize(XElement xml) {
		var sl = xml.Attribute("slots");
		if (sl != null)
			slots = sl.Value.Split(';').Select(x => int2.Parse(x)).ToList();
		
		var lp = xml.Attribute("looping");
		if (lp != null)
			looping = (DialogueHelper.LoopingMode) int.Parse(lp.Value);
			
		var ah = xml.Attribute("autohide");
		if (ah != null)
			autohide = ah.Value == "1";
		var lt = xml.Attribute("looptime");
		if (lt != null)
			loopTime = float.Parse(lt.Value, CultureInfo.InvariantCulture);
		var cr = xml.Attribute("circle");
		if (cr != null)
			circleRadius = float.Parse(cr.Value, CultureInfo.InvariantCulture);
	}
	
	public override void Serialize(XElement xml) {
		if (slots.Count > 0)
			xml.Add(new XAttribute("slots", string.Join(";", slots.Select(x => x.ToString()).ToArray())));
		
		// These four attributes are written even at default values, while slots is omitted when
		// empty.
		xml.Add(new XAttribute("looping", (int) looping));
		xml.Add(new XAttribute("looptime", loopTime));
		xml.Add(new XAttribute("circle", circleRadius));
		xml.Add(new XAttribute("autohide", autohide ? 1 : 0));
	}
}
