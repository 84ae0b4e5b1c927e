// Stands in for the match-three kit's ItemCounter: the refresh of whatever shows the user's item counts.
using System;
using UnityEngine;

/// <summary>Whatever shows user values (the level map) subscribes to refresh; RefreshAll calls them.</summary>
public static class ItemCounter {

    public static Action refresh;

    /// <summary>A program start (PlayerLoop.Reset): nothing is subscribed.</summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    static void ResetStatics() {
        refresh = null;
    }

    public static void RefreshAll() {
        if (refresh != null)
            refresh();
    }
}
