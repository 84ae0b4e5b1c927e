/*
 * Each time the object is enabled, writes a tip to its TextMeshPro or TextMeshProUGUI label. It
 * uses the level tip indexed by the selected level's number or, if no level is selected, by the
 * current session's level, and a random tip when neither exists or the index is out of range.
 */
using UnityEngine;
using TMPro;

public class TipSelectorByLevel : MonoBehaviour {
	public string[] LevelTips;
	public string[] RandomTips;

	private TextMeshProUGUI tmpLabelUI;
	private TextMeshPro tmpLabel;

	void OnEnable() {

		tmpLabelUI = GetComponent<TextMeshProUGUI>();
		tmpLabel = GetComponent<TextMeshPro>();

		int n = -1;
		if (LevelDesign.selected != null) {
			n = LevelDesign.selected.number;
		}
		else if (SessionInfo.current != null) {
			n = SessionInfo.current.level;
		}
		string val = null;
		if ((n >= 0) && (n < LevelTips.Length)) {
			val = LevelTips[n];
		}
		else {
			val = ALVAVOService.RandomRange(RandomTips);
		}
		// A null or empty tip skips formatting and is written as is.
		if (!string.IsNullOrEmpty(val)) {
			val = ALVAVOService.GetFormatedLanguage(val);
		}
		if (tmpLabel != null) {
			tmpLabel.text = val;
		}
		if (tmpLabelUI != null) {
			tmpLabelUI.text = val;
		}
	}
}
