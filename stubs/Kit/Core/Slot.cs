// Stand-in for the match-three kit's Slot: one cell of the field with its chip, block and modifiers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

/// <summary>A cell of the running field. FieldAssistant makes one per design slot.</summary>
public class Slot : MonoBehaviour {
    /// <summary>Every slot of the field by position.</summary>
    public static Dictionary<int2, Slot> all = new Dictionary<int2, Slot>();
    /// <summary>The active slots by position.</summary>
    public static Dictionary<int2, Slot> allActive = new Dictionary<int2, Slot>();
    /// <summary>When set, only touches on these slots are handed to the rule.</summary>
    public static List<int2> interactive;

    /// <summary>A program start (PlayerLoop.Reset): there is no field.</summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    static void ResetStatics() {
        all.Clear();
        allActive.Clear();
        interactive = null;
    }

    public int2 position;
    public IChip chip;
    public IBlock block;
    /// <summary>Chips in this slot fall, and chips may fall in.</summary>
    public bool gravity = true;
    public bool isActiveSlot = true;
    /// <summary>New chips enter the field here (top of a column).</summary>
    internal bool generator;
    internal List<ISlotModifier> modifiers = new List<ISlotModifier>();

    /// <summary>The eight neighbours (null where there is no slot).</summary>
    public Dictionary<Side, Slot> nearSlot = new Dictionary<Side, Slot>();
    /// <summary>The neighbours below (straight and diagonal) that a chip may fall into.</summary>
    public Dictionary<Side, Slot> falling = new Dictionary<Side, Slot>();

    /// <summary>The slot at that position, or null.</summary>
    public static Slot HasSlot(int2 position) {
        return all.Get(position);
    }

    /// <summary>The neighbour on that side, or null.</summary>
    public Slot this[Side side] {
        get { return nearSlot.Get(side); }
    }

    /// <summary>The content on top: the block, else the chip.</summary>
    public ISlotContent GetCurrentContent() {
        if (block) return block;
        return chip;
    }

    /// <summary>Block, chip and modifiers.</summary>
    public IEnumerable<ISlotContent> Content() {
        if (block) yield return block;
        if (chip) yield return chip;
        foreach (ISlotModifier m in modifiers)
            if (m) yield return m;
    }

    public ISlotModifier GetModifier(Func<ISlotModifier, bool> filter) {
        return modifiers.FirstOrDefault(m => m && filter(m));
    }

    public bool CheckModifier(Func<ISlotModifier, bool> filter) {
        return GetModifier(filter) != null;
    }

    public IEnumerable<ISlotModifier> GetModifiers() {
        return modifiers.Where(m => m).ToList();
    }

    /// <summary>Hits the top content and adds its reward to the score (a layer reward for a layer lost).</summary>
    public void HitAndScore(HitContext context = null) {
        ISlotContent content = GetCurrentContent();
        if (content) content.Hit(context, true);
    }

    /// <summary>Plays the chip's "Press" clip.</summary>
    public void OnPress() {
        if (chip && chip.animator) chip.animator.Play("Press");
    }

    /// <summary>Plays the chip's "Unpress" clip.</summary>
    public void OnUnpress() {
        if (chip && chip.animator) chip.animator.Play("Unpress");
    }

    /// <summary>Puts a content into this slot (as chip, block or modifier) and parents it here.</summary>
    internal void Place(ISlotContent content) {
        content.slot = this;
        if (content is IChip) chip = (IChip)content;
        else if (content is IBlock) {
            block = (IBlock)content;
            gravity = false;
        } else if (content is ISlotModifier) modifiers.Add((ISlotModifier)content);
        content.transform.SetParent(transform, true);
    }
}
