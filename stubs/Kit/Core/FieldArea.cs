// Stand-in for the match-three kit's FieldArea: the screen rectangle the field is shown in.
using UnityEngine;

/// <summary>The field's area on screen; UpdateParameters publishes its size and position.</summary>
public class FieldArea : MonoBehaviour {
    static FieldArea _main;
    public static FieldArea main {
        get {
            if (!_main) _main = FindObjectOfType<FieldArea>();
            return _main;
        }
    }

    public static Vector2 screen_size;
    public static Vector2 size;
    public static Vector2 position;

    protected bool isLoaded;
    protected RectTransform rect;

    /// <summary>Reads the area's world corners into size and position.</summary>
    public virtual void UpdateParameters() {
        if (!isLoaded) OnLoading();
        screen_size = new Vector2(Screen.width, Screen.height);
        if (!rect) return;
        Vector3[] corners = new Vector3[4];
        rect.GetWorldCorners(corners);
        size = corners[2] - corners[0];
        position = (corners[2] + corners[0]) / 2;
    }

    protected virtual void OnLoading() {
        isLoaded = true;
        rect = transform as RectTransform;
    }

    public virtual void OnEnable() {
        UpdateParameters();
    }
}
