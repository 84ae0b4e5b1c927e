// Stands in for the match-three kit's Question: a dialog whose answer buttons set the result.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks a question with one button per answer. Wait() is true until a button (or SetResult)
/// answers; GetResult() is then the answer's index. The dialog hides itself when answered.
/// </summary>
public class Question : MonoBehaviour {

    static Question _main;
    public static Question main {
        get {
            if (!_main)
                _main = FindObjectOfType<Question>();
            return _main;
        }
    }

    public Text title;
    public Text question;
    public Button[] answerButtons = new Button[0];

    HashSet<Button> wired = new HashSet<Button>();
    bool waiting = false;
    int result = -1;

    protected void Awake() {
        _main = this;
    }

    /// <summary>Hides until asked.</summary>
    protected void Start() {
        if (!waiting)
            gameObject.SetActive(false);
    }

    public virtual void Ask(string title, string question, params string[] answers) {
        gameObject.SetActive(true);
        waiting = true;
        result = -1;
        if (this.title)
            this.title.text = title;
        if (this.question)
            this.question.text = question;
        for (int i = 0; i < answerButtons.Length; i++) {
            Button button = answerButtons[i];
            if (!button)
                continue;
            button.gameObject.SetActive(i < answers.Length);
            if (i >= answers.Length)
                continue;
            Text label = button.GetComponentInChildren<Text>();
            if (label)
                label.text = answers[i];
            if (wired.Add(button))
                button.onClick.AddListener(() => OnAnswer(button));
        }
    }

    void OnAnswer(Button button) {
        int index = Array.IndexOf(answerButtons, button);
        if (waiting && index >= 0)
            SetResult(index);
    }

    /// <summary>True while the question waits for its answer.</summary>
    public bool Wait() {
        return waiting;
    }

    public int GetResult() {
        return result;
    }

    public void SetResult(int result) {
        this.result = result;
        waiting = false;
        gameObject.SetActive(false);
    }
}
