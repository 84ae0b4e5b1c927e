// Stands in for the match-three kit's ScoreBarNotch: the star mark on the score bar.
using UnityEngine;

/// <summary>The mark of one star on the score bar; subclasses place it when enabled.</summary>
public class ScoreBarNotch : MonoBehaviour {

    public enum StarType { First, Second, Third }

    public StarType star;

    protected RectTransform rect {
        get { return transform as RectTransform; }
    }

    /// <summary>The plain notch stays where the scene put it.</summary>
    protected virtual void OnEnable() {
    }
}
