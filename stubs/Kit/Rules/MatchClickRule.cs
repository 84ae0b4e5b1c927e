// Stand-in for the match-three kit's MatchClickRule: tap a group of two or more chips of one colour.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>Click rule: a tap on a group of two or more touching chips of one colour removes it (one move).</summary>
public class MatchClickRule : LevelRule {
    internal override void Control(bool isBegan, bool isPress, bool IsOverUI, Vector2 point) {
        if (!isBegan || IsOverUI) return;
        Slot slot = FieldAssistant.main.SlotAt(point);
        if (slot) StartCoroutine(Match(slot));
    }

    /// <summary>Every tappable group; with flag, also each clickable chip alone.</summary>
    public List<List<Slot>> FindMoves(bool flag = false) {
        List<List<Slot>> moves = new List<List<Slot>>();
        HashSet<Slot> seen = new HashSet<Slot>();
        foreach (Slot slot in Slot.allActive.Values.ToList()) {
            if (seen.Contains(slot)) continue;
            List<Slot> group = GetGroup(slot);
            foreach (Slot s in group) seen.Add(s);
            if (group.Count >= 2) moves.Add(group);
            else if (flag && IsClickable(slot)) moves.Add(new List<Slot> { slot });
        }
        return moves;
    }

    /// <summary>Removes the group of the tapped slot (or sets off a clickable chip), then play goes on to Gravity.</summary>
    public IEnumerator Match(Slot slot) {
        if (!slot || GetMode() != PlayingMode.Wait || SessionInfo.current == null || !SessionInfo.current.isPlaying) yield break;
        if (Slot.interactive != null && !Slot.interactive.Contains(slot.position)) yield break;
        List<Slot> group = GetGroup(slot);
        if (group.Count < 2) {
            if (!IsClickable(slot)) yield break;
            SessionInfo.current.SpendMove();
            if (slot.chip is IBomb) ((IBomb)slot.chip).Explode();
            else slot.HitAndScore();
        } else {
            SessionInfo.current.SpendMove();
            HitContext context = new HitContext(group, HitReason.Matching);
            foreach (Slot s in group) s.HitAndScore(context);
        }
        SetMode(PlayingMode.Matching);
    }

    static bool IsClickable(Slot slot) {
        IClickableChip c = slot.chip as IClickableChip;
        return c != null && c.IsClickable() && slot.GetCurrentContent() == slot.chip && !slot.chip.destroying;
    }

    /// <summary>The touching chips of the slot's colour (empty when its chip cannot be matched).</summary>
    static List<Slot> GetGroup(Slot slot) {
        List<Slot> group = new List<Slot>();
        ItemColor color;
        if (!Matchable(slot, out color)) return group;
        Queue<Slot> queue = new Queue<Slot>();
        queue.Enqueue(slot);
        group.Add(slot);
        while (queue.Count > 0) {
            Slot s = queue.Dequeue();
            foreach (Side side in Yurowm.GameCore.Utils.straightSides) {
                Slot n = s[side];
                ItemColor c;
                if (!n || group.Contains(n) || !Matchable(n, out c) || c != color) continue;
                group.Add(n);
                queue.Enqueue(n);
            }
        }
        return group;
    }

    static bool Matchable(Slot slot, out ItemColor color) {
        color = ItemColor.Unknown;
        IChip chip = slot.chip;
        if (!chip || chip.destroying || chip.falling || slot.GetCurrentContent() != chip || chip.colored == null) return false;
        color = chip.colored.color;
        return color != ItemColor.Unknown && color != ItemColor.Uncolored && color != ItemColor.Universal;
    }

    /// <summary>Any colour of the level, beside whatever: groups are what a click level plays.</summary>
    public override ItemColor[] ColorGeneration(ItemColor[] colors, Dictionary<Side, ItemColor> nears, GenerationType type) {
        return colors;
    }

    internal override bool IsThereAnyMoves() {
        return FindMoves(true).Count > 0;
    }

    internal override bool IsThereAnySolutions() {
        return false;
    }
}
