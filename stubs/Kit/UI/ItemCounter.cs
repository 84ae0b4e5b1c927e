// Stands in for the match-three kit's ItemCounter: shows the user's count of one item.
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows CurrentUser's count of an item. RefreshAll calls everything subscribed to refresh: the
/// enabled counters and others (the level map) that show user values.
/// </summary>
public class ItemCounter : MonoBehaviour {

    public static Action refresh;

    /// <summary>A program start (PlayerLoop.Reset): nothing is subscribed.</summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    static void ResetStatics() {
        refresh = null;
    }

    public ItemID itemID;
    public Text label;

    public static void RefreshAll() {
        if (refresh == null)
            return;
        foreach (Action action in refresh.GetInvocationList()) {
            // A subscriber destroyed without OnDisable (a reset world) is dropped.
            UnityEngine.Object target = action.Target as UnityEngine.Object;
            if (action.Target is UnityEngine.Object && !target) {
                refresh -= action;
                continue;
            }
            action();
        }
    }

    protected void OnEnable() {
        refresh += Refresh;
        Refresh();
    }

    protected void OnDisable() {
        refresh -= Refresh;
    }

    void Refresh() {
        if (label)
            label.text = CurrentUser.main[itemID].ToString();
    }
}
