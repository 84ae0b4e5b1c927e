// Stand-in for the match-three kit's MonoBehaviourAssistant<T>: lazily found singleton behaviour.
using UnityEngine;

/// <summary>Base of the kit's singletons; main is the first T (or subclass) in the world, found on first use.</summary>
public class MonoBehaviourAssistant<T> : MonoBehaviour where T : MonoBehaviour {
    static T _main;

    public static T main {
        get {
            if (!_main) _main = FindObjectOfType<T>();
            return _main;
        }
    }
}
