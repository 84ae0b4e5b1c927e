// Stands in for the match-three kit's TargetCounter: the UI counter of one level goal.
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows what is left of one goal. Complete and failure play the "Complete" and "Failed" clips of
/// a ContentAnimator on the same object, when there is one.
/// </summary>
public class TargetCounter : MonoBehaviour, IAnimated {

    /// <summary>The goal's icon node.</summary>
    public Transform nodeTarget;
    /// <summary>Shows the value; may be left empty.</summary>
    public Text label;

    protected ILevelGoal goal;
    bool completed = false;

    public virtual void SetGoal(ILevelGoal goal) {
        this.goal = goal;
    }

    public virtual void ShowValue(string value) {
        if (label)
            label.text = value;
    }

    public virtual void Complete() {
        completed = true;
        if (label)
            label.text = string.Empty;
        Play("Complete");
    }

    /// <summary>Plays "Failed" unless the counter or its goal is complete.</summary>
    public virtual void ShowFailedIfNotComplete() {
        if (completed || (goal != null && goal.IsComplete()))
            return;
        Play("Failed");
    }

    public virtual IEnumerator GetAnimationNames() {
        yield return "Complete";
        yield return "Failed";
    }

    void Play(string clip) {
        ContentAnimator animator = GetComponent<ContentAnimator>();
        if (animator)
            animator.Play(clip);
    }
}
