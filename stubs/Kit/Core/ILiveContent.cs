// Stand-in for the match-three kit's ILiveContent: base of every live piece of the game (chips, blocks, rules, effects).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>A live content with its animator and sound. Initialize() registers it; Kill() ends it.</summary>
public abstract class ILiveContent : MonoBehaviour {
    static List<ILiveContent> all = new List<ILiveContent>();

    /// <summary>A program start (PlayerLoop.Reset): nothing lives.</summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    static void ResetStatics() {
        all.Clear();
    }

    public ContentAnimator animator;
    public ContentSound sound;

    /// <summary>Every initialized content of type T that is alive, optionally filtered.</summary>
    public static List<T> GetAll<T>(Func<T, bool> filter = null) where T : ILiveContent {
        all.RemoveAll(x => !x);
        IEnumerable<T> result = all.OfType<T>();
        if (filter != null) result = result.Where(filter);
        return result.ToList();
    }

    /// <summary>Finds the animator and the sound and registers the content. Content.Emit calls it.</summary>
    public virtual void Initialize() {
        animator = GetComponent<ContentAnimator>();
        sound = GetComponent<ContentSound>();
        if (!all.Contains(this)) all.Add(this);
    }

    /// <summary>Calls OnKill, then destroys the object.</summary>
    public void Kill() {
        all.Remove(this);
        OnKill();
        Destroy(gameObject);
    }

    public virtual void OnKill() {
    }

    void OnDestroy() {
        all.Remove(this);
    }
}
