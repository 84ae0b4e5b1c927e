/*
 * Holds a dialogue until the player makes a move, pausing an ALVAVODialogue's shader in the
 * meantime. Under MatchPairEvolveRule it polls every 0.5s until the target or coin counter
 * changes. Under any other rule it waits for the move count to change. Unless skipMatching is set,
 * it then also waits for the board to pass through Gravity mode and back to Wait. A skip ends any
 * of these loops.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Linq;

public class ActionWaitNextMove : ActionInfo {

	public bool skipMatching = false;
	public bool onlyInteractive = true;

	public override IEnumerator Logic() {
		// Returns immediately, before the shader is paused.
		if (onlyInteractive && Slot.interactive == null)
			yield break;
	
		if (dialogue is ALVAVODialogue)
			((ALVAVODialogue) dialogue).IsShaderPaused = true;
		
		if (SessionInfo.current.rule is MatchPairEvolveRule) {
			var rule = (MatchPairEvolveRule) SessionInfo.current.rule;
			int targetCount = rule.GetTargetCounter();
			int coinCount = rule.GetCoinCounter();
			while (true) {
				if (IsSkipped())
					break;
				// The rule is re-read on each poll; if it is no longer a MatchPairEvolveRule, the
				// wait ends.
				rule = SessionInfo.current.rule as MatchPairEvolveRule;
				if (!rule)
					break;
				if (targetCount != rule.GetTargetCounter() || coinCount != rule.GetCoinCounter())
					break;
				yield return new WaitForSeconds(0.5f);
			}
		} else {
			int movesCount = SessionInfo.current.GetMovesCount();
			while (movesCount == SessionInfo.current.GetMovesCount()) {
				if (IsSkipped())
					break;
				yield return 0;
			}
			if (!skipMatching) {
				// Waiting for Gravity first matters: just after a move the mode may still be Wait,
				// which would end the second loop at once.
				while (SessionInfo.current.rule.GetMode() != PlayingMode.Gravity) {
					if (IsSkipped())
						break;
					yield return 0;
				}
				while (SessionInfo.current.rule.GetMode() != PlayingMode.Wait) {
					if (IsSkipped())
						break;
					yield return 0;
				}
			}
		}
		
		// A 0.1s delay comes before the shader is unpaused.
		yield return new WaitForSeconds(0.1f);
		
		if (dialogue is ALVAVODialogue)
			((ALVAVODialogue) dialogue).IsShaderPaused = false;
	}
	
	public override void Deserialize(XElement xml) {
		// Only skipMatching is stored; onlyInteractive keeps its default of true after loading.
		var sk = xml.Attribute("skip");
		if (sk != null)
			skipMatching = sk.Value == "1";
	}
	
	public override void Serialize(XElement xml) {
		xml.Add(new XAttribute("skip", skipMatching ? 1 : 0));
	}
}
