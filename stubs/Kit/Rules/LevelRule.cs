// Stand-in for the match-three kit's LevelRule: base of the rules that play a level.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A level's rule (emitted from the design's rule prefab). SetMode starts SessionModes(mode) once
/// per change; the kit drives Matching and Gravity itself and hands the input to Control in Wait.
/// </summary>
public abstract class LevelRule : ILiveContent {
    /// <summary>How ColorGeneration is asked: a new chip with unknown neighbours, the first (even) or second (odd) pass of the start fill, or a final pass.</summary>
    public enum GenerationType {
        AllUnkonwn = 0,
        EvenSlots = 1,
        OddSlots = 2,
        EvenFinal = 3
    }

    PlayingMode mode = PlayingMode.Wait;

    public PlayingMode GetMode() {
        return mode;
    }

    /// <summary>Changes the mode; a change starts SessionModes(mode).</summary>
    public void SetMode(PlayingMode mode) {
        if (this.mode == mode) return;
        this.mode = mode;
        StartCoroutine(SessionModes(mode));
    }

    /// <summary>The rule's own work in a mode, started once per change.</summary>
    internal virtual IEnumerator SessionModes(PlayingMode playingMode) {
        yield break;
    }

    /// <summary>Input in Wait: every frame while pressed, once on release with both flags false.</summary>
    internal abstract void Control(bool isBegan, bool isPress, bool IsOverUI, Vector2 point);

    internal abstract bool IsThereAnyMoves();

    internal abstract bool IsThereAnySolutions();

    /// <summary>The kit's Matching step: destroys what the rule finds to destroy.</summary>
    internal virtual IEnumerator DestroySolutions() {
        yield break;
    }

    /// <summary>Before the slots are made.</summary>
    public virtual void OnFieldIsPrepared() {
    }

    /// <summary>After the field is made and set up.</summary>
    public virtual void OnFieldIsCreated() {
    }

    /// <summary>After a shuffle.</summary>
    public virtual void OnFieldIsShuffled() {
    }

    /// <summary>The colours a new chip may take: those not already beside it (all when every one is).</summary>
    public virtual ItemColor[] ColorGeneration(ItemColor[] colors, Dictionary<Side, ItemColor> nears, GenerationType type) {
        ItemColor[] free = colors.Where(c => !nears.ContainsValue(c)).ToArray();
        return free.Length > 0 ? free : colors;
    }

    public virtual void Update() {
    }
}
