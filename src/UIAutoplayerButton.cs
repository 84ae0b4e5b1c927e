/*
 * One autoplayer target with a selection weight: a Button, a Slider or an object carrying an
 * IAutoplayerButton, which UIAutoplayer checks in that order.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class UIAutoplayerButton {
	public Button                         Button;
	public Slider                         Slider;
	public GameObject                     IButtonObject;
	/// <summary>
	/// Weight against a total of at least 100.
	/// </summary>
	[Range(0, 100)]
	public float                          Ratio = 100;

	public UIAutoplayerPage Page { get; set; }

	/// <summary>
	/// Looked up on each access; null when no object is set or it has no such component.
	/// </summary>
	public IAutoplayerButton IButton {
		get {
			if (IButtonObject == null) {
				return null;
			}
			return IButtonObject.GetComponent(typeof(IAutoplayerButton)) as IAutoplayerButton;
		}
	}
}
