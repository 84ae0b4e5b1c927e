/*
 * Switches between fullscreen and windowed mode from UI buttons, showing the fullscreen button
 * while in fullscreen and the windowed button otherwise. SetScreen updates the buttons at once,
 * stores the setting in preferences and applies it, then redraws the buttons from the stored state
 * after half a second.
 */
using System.Collections;

using UnityEngine;

using Union.Common;
using Globals = Union.Common.Globals;

public class ScreenModeButton : MonoBehaviour {
	public  UnityEngine.UI.Button FullScreenButton;
	public  UnityEngine.UI.Button WindowedButton;

	public void OnEnable() {
		this.RefreshButtons();
	}
	private void RefreshButtons() {
		RefreshButtons(PersistenceGlobals.IsFullscreen);
	}
	private void RefreshButtons(bool IsFullscreen) {
		if (FullScreenButton != null) {
			FullScreenButton.gameObject.SetActive(IsFullscreen);
		}
		if (WindowedButton != null) {
			WindowedButton.gameObject.SetActive(!IsFullscreen);
		}
	}
		
	public void SetByButton(bool isFullscreen) {
		StartCoroutine(SetScreen(isFullscreen));
	}
	
	public IEnumerator SetScreen(bool IsFullscreen) {
		// Asking for the mode already stored does nothing.
		if (IsFullscreen == PersistenceGlobals.IsFullscreen) {
			yield break;
		}
		
		RefreshButtons(IsFullscreen);
		Globals.PersistenceGlobals.IsFullscreenSet = IsFullscreen ? 1 : 0;
		PersistenceGlobals.CurrentPrefs.SetDirty();
		Union.Common.PersistenceGlobals.CurrentUserPrefs.OnRefreshingAsCurrentUser();
		Globals.PersistenceGlobals.RefreshScreen();
		
		// After the delay the buttons are read again from the stored setting rather than from the
		// requested value.
		yield return new WaitForSeconds(0.5f);
		
		RefreshButtons();
		yield break;
	}
}
