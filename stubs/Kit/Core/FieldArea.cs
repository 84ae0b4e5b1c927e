// Stand-in for the match-three kit's FieldArea: the screen rectangle the field is shown in.
using UnityEngine;

/// <summary>The field's area on screen; UpdateParameters (the game's area) publishes its size and position.</summary>
public abstract class FieldArea : MonoBehaviourAssistant<FieldArea> {
    public static Vector2 screen_size;
    public static Vector2 size;
    public static Vector2 position;

    protected bool isLoaded;
    protected RectTransform rect;

    /// <summary>Publishes the area's screen size, size and position.</summary>
    public abstract void UpdateParameters();

    protected virtual void OnLoading() {
        isLoaded = true;
        rect = transform as RectTransform;
    }

    public virtual void OnEnable() {
        UpdateParameters();
    }
}
