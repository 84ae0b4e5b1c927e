/*
 * Plays the UI automatically by clicking random controls on the topmost usable page. On Start the
 * first switched-on instance becomes Instance and collects the UIAutoplayerPage children of Pages;
 * any later instance switches itself off. While started, a timer counts down each frame; when it
 * runs out, the autoplayer either advances a showing dialogue or picks a weighted random
 * interactive control on the top page and clicks it, moves it or calls it. StartAutoplaying turns
 * running on and off.
 */
using System;
using System.Collections.Generic;
using Union.Common;
using Yurowm.GameCore;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIAutoplayer : MonoBehaviour {
	
	public  Transform                     Pages;
	public bool                           IsOn      ;
	public bool                           IsStarted  ;

	/// <summary>
	/// Seconds between actions; a new value is drawn after each expiry.
	/// </summary>
	[MinMaxRangeAttribute(0.1f, 15.0f)]
	public  MinMaxRange                   ButtonTimeRange = new MinMaxRange(0.5f, 3);
	[NonSerialized]
	public  float                         buttonTimer;

	public List<UIAutoplayerPage>    pagesInOrder = new List<UIAutoplayerPage>();
	public Dictionary<string, UIAutoplayerPage> pagesByName   = new Dictionary<string, UIAutoplayerPage>();
	
	/// <summary>
	/// True when an instance exists and is switched on, whether or not it has started.
	/// </summary>
	public static bool IsAutoplayingOn { get {
			if (Instance == null) {
				return false;
			}
			return Instance.IsOn;
		}
	}
	
	public static bool IsAutoplayingForBenefitMeasuring { get {
			return false;
		}
	}

	public static bool IsAutoplayingForFullGame
	{
		get {
			if (Instance == null) {
				return false;
			}
			return Instance.IsOn && Instance.IsStarted;
		}
	}

	public static UIAutoplayer Instance { get; private set; }

	private void LoadIt() {
		if (!IsOn) {
			return;
		}

		if (Instance == null) {
			Instance = this;
		}
		else if (Instance != this) {
		// A second switched-on autoplayer turns itself off so that only Instance drives the UI.
		IsOn = false;
			IsStarted = false;
			return;
		}

		if (Pages == null) {
			// Without an explicit Pages root, this object and its siblings under the parent are
			// scanned.
			Pages = transform.parent;
		}

		for (int count = Pages.childCount, i = 0; i < count; i++) {
			var tfChild = Pages.GetChild(i);
			var page = tfChild.GetComponent<UIAutoplayerPage>();
			if (page == null) {
				continue;
			}
			// Pages with the same name keep only the last in the dictionary, while the list holds
			// all of them in child order.
			pagesByName[page.name] = page;
			pagesInOrder.Add(page);
		}

		buttonTimer = ALVAVOService.RandomRange(ButtonTimeRange);
	}

	public void StartAutoplaying() {
			if (!IsOn) {
			return;
		}
		// Each call toggles autoplay on or off.
		IsStarted = !IsStarted;
	}

	private void UpdateIt() {
		if (!IsOn) {
			return;
		}
		if (!IsStarted) {
			return;
		}

		bool frontIsFree = true;

		// The timer follows the session's own time scale applied to unscaled time, not
		// Time.timeScale.
		float dt = Time.unscaledDeltaTime * MonoBehaviourAssistant<SessionAssistant>.main.timeScale;

		buttonTimer -= dt;
		if (buttonTimer > 0) {
			return;
		}

		if (Dialogue.IsShowing) {
			// A dialogue doubles the wait. Draws below 10 from RandomRange(100) skip the dialogue;
			// the rest click its bubble.
			buttonTimer = ALVAVOService.RandomRange(ButtonTimeRange) * 2;
			int n = ALVAVOService.RandomRange(100);
			if (n < 10) {
				Dialogue.IsSkipped = true;
			}
			else {
				ActionSay.ClickOnBubble();
			}
			return;
		}
		buttonTimer = ALVAVOService.RandomRange(ButtonTimeRange);

		// While a panel animation runs, nothing is clicked, but the timer has already been reset.
		if (CPanel.uiAnimation > 0) {
			return;
		}

		UIAutoplayerPage curPage = null;

		// Scans from the last page back, so the last active, unfrozen page in child order counts
		// as the front.
		for (int ii = pagesInOrder.Count - 1; ii >= 0; ii--) {
			var iPage = pagesInOrder[ii];
			if (!iPage.gameObject.activeSelf) {
				continue;
			}
			if ((iPage.Panel != null) && iPage.Panel.freez) {
				continue;
			}
			curPage = iPage;
			break;
		}

		var buttonList        = new List<UIAutoplayerButton>();
		float buttonListTotalWeight = 0;
		// Runs at most once, with breaks as early exits; a playing panel marks the front as busy,
		// so nothing is clicked.
		while (true) {
			if (curPage == null) {
				break;
			}
			if (curPage.Panel != null) {
				if (curPage.Panel.freez) {
					break;
				}
				if (curPage.Panel.isPlaying) {
					frontIsFree = false;
					break;
				}
			}

			// Controls with zero ratio, inactive or not interactable ones, and entries with none
			// of the three references are left out.
			for (int ii = 0; ii < curPage.Buttons.Length; ii++) {
				var iButton = curPage.Buttons[ii];
				if (iButton.Ratio <= 0) {
					continue;
				}
				if (iButton.Button != null) {
					if (!iButton.Button.gameObject.activeInHierarchy
					    || !iButton.Button.gameObject.activeSelf) {
						continue;
					}
					if (!iButton.Button.interactable) {
						continue;
					}
				}
				else if (iButton.Slider != null) {
					if (!iButton.Slider.gameObject.activeInHierarchy
					    || !iButton.Slider.gameObject.activeSelf) {
						continue;
					}
					if (!iButton.Slider.interactable) {
						continue;
					}
				}
				else if (iButton.IButton != null) {
					Component objIButton = iButton.IButton as Component;
					// An IButton that is not a Component skips the active check and relies only on
					// IsInteractiveByAutoplayer.
					if ((objIButton != null) && (!objIButton.gameObject.activeInHierarchy
					                             || !objIButton.gameObject.activeSelf)) {
						continue;
					}
					if (!iButton.IButton.IsInteractiveByAutoplayer()) {
						continue;
					}
				}
				else {
					continue;
				}
				buttonList.Add(iButton);
				buttonListTotalWeight += iButton.Ratio;
			}
			break;
		}

		if (frontIsFree && (buttonList.Count > 0)) {
			// Raising the total to at least 100 lets draws fall past every control when the ratios
			// sum below 100. A single control with ratio 40 is clicked on about 40% of
			// expirations.
			if (buttonListTotalWeight < 100) {
				buttonListTotalWeight = 100;
			}
			float weightPoint = ALVAVOService.RandomRange(buttonListTotalWeight);

			UIAutoplayerButton chosenButton = null;
			for (int ii = 0; ii < buttonList.Count; ii++) {
				var iButton = buttonList[ii];
				// The first control whose running sum of ratios covers the drawn point wins.
				weightPoint -= iButton.Ratio;
				if (weightPoint <= 0) {
					chosenButton = iButton;
					break;
				}
			}
			if (chosenButton != null) {
				if (chosenButton.Button != null) {
					chosenButton.Button.onClick.Invoke();
				}
				else if (chosenButton.Slider != null) {
					// A slider is set to a random value within its range.
					chosenButton.Slider.value = ALVAVOService.RandomRange(chosenButton.Slider.minValue, chosenButton.Slider.maxValue);
				}
				else if (chosenButton.IButton != null) {
					chosenButton.IButton.ClickByAutoplayer();
				}
			}
		}
	}

	public void Start() {
		if (!IsOn) {
			return;
		}
		LoadIt();
	}

	public void Update() {
		if (!IsOn) {
			return;
		}
		if (IsStarted) {
			UpdateIt();
		}
	}
}
