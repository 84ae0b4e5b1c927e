// Stands in for the match-three kit's LevelButton: a level's button on the level map.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The button of one level on the map. A click through the Button on its object reaches OnClick
/// only for an unlocked level; the button is not interactable while its level is locked.
/// </summary>
public abstract class LevelButton : MonoBehaviour {

    public int level;

    bool wired = false;

    /// <summary>True for the level the user plays next.</summary>
    public static bool IsItCurrentLevel(int level) {
        return level == CurrentUser.main.level;
    }

    /// <summary>A level is locked past the user's current level, or when there is no such design.</summary>
    public static bool IsLocked(int level) {
        if (level < 1 || level > CurrentUser.main.level)
            return true;
        return LevelAssistant.main.GetDesign(level) == null;
    }

    /// <summary>Opens the level.</summary>
    public abstract void OnClick();

    /// <summary>Called once the level is set: wires the click and shows the lock state.</summary>
    public virtual void Initialize() {
        Button button = GetComponent<Button>();
        if (button && !wired) {
            wired = true;
            button.onClick.AddListener(Click);
        }
        Refresh();
    }

    /// <summary>Shows whether the level is locked.</summary>
    internal void Refresh() {
        Button button = GetComponent<Button>();
        if (button)
            button.interactable = !IsLocked(level);
    }

    void Click() {
        if (!IsLocked(level))
            OnClick();
    }
}
