// Stand-in for the match-three kit's Content: the prefab registry the scene fills, by name.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Prefabs by name. The scene registers them (they may be kept inactive); Emit copies one with
/// Object.Instantiate, keeps the prefab's name, activates the copy and calls Initialize() when it is
/// an ILiveContent.
/// </summary>
public static class Content {
    static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

    /// <summary>A program start (PlayerLoop.Reset): the scene registers its prefabs afresh.</summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    static void ResetStatics() {
        prefabs.Clear();
    }

    /// <summary>Registers a prefab under its name (a later one with the same name replaces it).</summary>
    public static void Register(Component prefab) {
        prefabs[prefab.name] = prefab.gameObject;
    }

    /// <summary>The registered prefab of that name with a T, or null.</summary>
    public static T GetPrefab<T>(string name) where T : Component {
        GameObject prefab;
        if (name == null || !prefabs.TryGetValue(name, out prefab) || !prefab) return null;
        return prefab.GetComponent<T>();
    }

    /// <summary>A new copy of the named prefab, or null.</summary>
    public static T GetItem<T>(string name) where T : Component {
        T prefab = GetPrefab<T>(name);
        return prefab ? Emit(prefab) : null;
    }

    /// <summary>A new copy of the first registered prefab with a T, or null.</summary>
    public static T Emit<T>() where T : Component {
        T prefab = GetPrefabs<T>().FirstOrDefault();
        return prefab ? Emit(prefab) : null;
    }

    /// <summary>A new copy of original.</summary>
    public static T Emit<T>(T original) where T : Component {
        T copy = Object.Instantiate(original);
        copy.name = original.name;
        ISlotContent content = copy as ISlotContent;
        if (content) content.prefabName = original.name;
        copy.gameObject.SetActive(true);
        ILiveContent live = copy as ILiveContent;
        if (live) live.Initialize();
        return copy;
    }

    /// <summary>Every registered prefab with a T, in registration order.</summary>
    internal static IEnumerable<T> GetPrefabs<T>() where T : Component {
        foreach (GameObject prefab in prefabs.Values) {
            if (!prefab) continue;
            T component = prefab.GetComponent<T>();
            if (component) yield return component;
        }
    }
}
