// Stand-in for the match-three kit's IEffect: base of the short-lived effects.
using UnityEngine;

/// <summary>An effect: whoever emits it calls Launch(); it is killed once IsComplete().</summary>
public abstract class IEffect : ILiveContent {
    /// <summary>Start hook (Content.Emit has already initialized the effect).</summary>
    protected virtual void Start() {
    }

    public abstract bool IsComplete();
    public abstract void Launch();

    void Update() {
        if (IsComplete()) Kill();
    }
}
