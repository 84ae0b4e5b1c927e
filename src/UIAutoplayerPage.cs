/*
 * Marks a page for the autoplayer and lists its controls; on Awake it falls back to a CPanel on
 * the same object and links each control entry back to this page.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Yurowm.GameCore;

public class UIAutoplayerPage : MonoBehaviour {

	public CPanel         Panel;
	public UIAutoplayerButton[]      Buttons = new UIAutoplayerButton[0];

	public void Awake() {
		if (Panel == null) {
			Panel = GetComponent<CPanel>();
		}
		foreach (var iButton in Buttons) {
			iButton.Page = this;
		}
	}
}
