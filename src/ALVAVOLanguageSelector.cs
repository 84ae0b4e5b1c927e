/*
 * Cycles the stored language code forward or backward through the available codes when the next or
 * previous button is clicked, writes the choice to the current user's preferences, and then
 * refreshes every item counter. The while loop runs at most once, and its breaks act as early
 * exits that still reach the counter refresh.
 */
using UnityEngine;
using Globals = Union.Common.Globals;
using Union.Common;
using UnityEngine.UI;

public class ALVAVOLanguageSelector : MonoBehaviour {
	
	public Button next;
	public Button previous;
	
	void Awake() {
		next.onClick.AddListener(delegate {Select(1);});
		previous.onClick.AddListener(delegate {Select(-1);});
	}
	
	void Select(int direction) {
		while (true) {
			string code = Globals.PersistenceGlobals.LanguageCode;
			string[] codes = Globals.PersistenceGlobals.GetAvailableLanguageCodes();
			// With one code or none there is nothing to switch to.
			if (codes.Length <= 1) {
				break;
			}
			// Fallback starts at the last code, so going back from the first code wraps around.
			// For codes {a, b, c} with current a, the loop stops at index 0, fallback stays c and
			// next becomes b. If the current code is not in the list, next stays null and fallback
			// ends as the last code.
			string fallback = codes[codes.Length - 1];
			string next = null;
			for (int ii = 0; ii < codes.Length; ii++) {
				if (code == codes[ii]) {
					// The modulo wraps from the last code back to the first.
					next = codes[(ii + 1) % codes.Length];
					break;
				}
				fallback = codes[ii];
			}
			string chosen = null;
			if (direction > 0) {
				if (string.IsNullOrEmpty(next)) {
					break;
				}
				chosen = next;
			}
			else {
				if (string.IsNullOrEmpty(fallback)) {
					break;
				}
				chosen = fallback;
			}
			var prefsUser = PersistenceGlobals.CurrentUserPrefs;
			var prefs = PersistenceGlobals.CurrentPrefs;
			prefsUser.LanguageCode = chosen;
			prefs.SetDirty();
			prefsUser.OnRefreshingAsCurrentUser();
			break;
		}
		ItemCounter.RefreshAll();
	}
}
