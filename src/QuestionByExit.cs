/*
 * Extends the question dialog with an optional exit button and a second, horizontal answer layout.
 * Before each question it shows the horizontal layout when there are exactly two answers and two
 * horizontal buttons, and the vertical layout otherwise, swapping the base class's answerButtons
 * array to match. The exit button is shown only when a non-negative exit result is given, and
 * OnExit reports that result.
 */
using UnityEngine;
using Union.Common;

public class QuestionByExit: Question {
	
	public UnityEngine.UI.Button exitButton;

	public GameObject answerVertical;
	public GameObject answerHorizontal;

	public UnityEngine.UI.Button[] answerButtonsHorizontal;
	private UnityEngine.UI.Button[] answerButtonsVertical;
	
	private int exitResult = -1;
	public static QuestionByExit mainByExit { get { return (QuestionByExit) main; } }

	/// <summary>
	/// Passing -1 hides the exit button.
	/// </summary>
	public override void Ask(string title, string question, params string[] answers) {
		Ask(title, question, -1, answers);
	}
	
	public void Ask(string title, string question, int exitResult, params string[] answers) {
		
		// The scene's own answer buttons are the vertical ones; they are kept before the first swap.
		if (answerButtonsVertical == null)
			answerButtonsVertical = this.answerButtons;
		// The horizontal layout needs its container set and exactly two horizontal buttons,
		// matching the two answers.
		if (this.answerHorizontal != null && answers.Length == 2 && answerButtonsHorizontal.Length == 2) {
			if (answerVertical != null) {
				answerVertical.gameObject.SetActive(false);
			}
			if (answerHorizontal != null) {
				answerHorizontal.gameObject.SetActive(true);
			}

			this.answerButtons = answerButtonsHorizontal;
		}
		else {

			if (answerVertical != null) {
				answerVertical.gameObject.SetActive(true);
			}
			if (answerHorizontal != null) {
				answerHorizontal.gameObject.SetActive(false);
			}

			this.answerButtons = answerButtonsVertical;
		}
		base.Ask(title, question, answers);
		this.exitResult = exitResult;
		if (exitButton != null) {
			exitButton.gameObject.SetActive(this.exitResult >= 0);
		}
	}

	/// <summary>
	/// With no exit result (negative) an exit click sets no result.
	/// </summary>
	public void OnExit() {
		if (exitResult >= 0) {
			SetResult(exitResult);
		}
	}
}
