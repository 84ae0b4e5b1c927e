// Stand-in for the match-three kit's MatchThreeSwapRule: swap two neighbouring chips to make lines of three.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

/// <summary>
/// Swap rule: a drag from a chip to a neighbour swaps them; a swap that makes no line of three or
/// more of one colour swaps back and spends nothing. Each accepted swap or tap raises matchDate,
/// which the kit counts as one move.
/// </summary>
public class MatchThreeSwapRule : LevelRule {
    /// <summary>A possible move: swap from and to (equal ends: a tap), and what it matches.</summary>
    public class Move {
        public int2 from;
        public int2 to;
        public Solution solution;
    }

    /// <summary>Number of player actions so far (the kit spends a move per increment).</summary>
    public int matchDate;
    /// <summary>The slot the current touch started on, until it turns into a swap.</summary>
    internal Slot pressedSlot;

    Vector2 pressPoint;
    bool swapping;

    internal override void Control(bool isBegan, bool isPress, bool IsOverUI, Vector2 point) {
        if (isBegan) {
            pressedSlot = IsOverUI || swapping ? null : FieldAssistant.main.SlotAt(point);
            pressPoint = point;
            return;
        }
        if (!isPress) {
            pressedSlot = null;
            return;
        }
        if (!pressedSlot) return;
        Vector2 delta = point - pressPoint;
        if (delta.magnitude < Project.main.slot_offset * 0.5f) return;
        Side side = Mathf.Abs(delta.x) > Mathf.Abs(delta.y)
            ? (delta.x > 0 ? Side.RIGHT : Side.LEFT)
            : (delta.y > 0 ? Side.TOP : Side.BOTTOM);
        Slot slot = pressedSlot;
        pressedSlot = null;
        SwapByPlayer(slot, side);
    }

    /// <summary>Swaps the chip of slot with its neighbour on side (both interactive, when Slot.interactive is set).</summary>
    internal virtual void SwapByPlayer(Slot slot, Side side) {
        Slot neighbour = slot ? slot[side] : null;
        if (!slot || !neighbour) return;
        if (Slot.interactive != null && (!Slot.interactive.Contains(slot.position) || !Slot.interactive.Contains(neighbour.position)))
            return;
        StartCoroutine(SwapByPlayerRoutine(slot, neighbour));
    }

    /// <summary>Swaps the chips of a and b in Wait; without a match they swap back and no move is spent. Two bombs with a mix (Project.bombMixes) set it off instead.</summary>
    public IEnumerator SwapByPlayerRoutine(Slot a, Slot b) {
        if (swapping || GetMode() != PlayingMode.Wait || !IsPlaying()) yield break;
        if (!a || !b || !IsInteractableChip(a.GetCurrentContent()) || !IsInteractableChip(b.GetCurrentContent())) yield break;
        IChipMix mix = a.chip is IBomb && b.chip is IBomb ? Project.main.GetMix(a.chip, b.chip) : null;
        if (mix != null) {
            matchDate++;
            mix.Mix(a.chip, b.chip);
            SetMode(PlayingMode.Matching);
            yield break;
        }
        swapping = true;
        Exchange(a, b, true);
        yield return FieldAssistant.main.Settle();
        if (MatchAnaliz(a) == null && MatchAnaliz(b) == null) {
            Exchange(a, b, true);
            yield return FieldAssistant.main.Settle();
            swapping = false;
            yield break;
        }
        swapping = false;
        matchDate++;
        SetMode(PlayingMode.Matching);
    }

    /// <summary>A tap on a clickable chip sets it off (a bomb explodes); other taps do nothing.</summary>
    public IEnumerator ClickOn(Slot slot) {
        if (!slot || swapping || GetMode() != PlayingMode.Wait || !IsPlaying()) yield break;
        IClickableChip clickable = slot.chip as IClickableChip;
        if (clickable == null || !clickable.IsClickable() || !IsInteractableChip(slot.chip)) yield break;
        if (Slot.interactive != null && !Slot.interactive.Contains(slot.position)) yield break;
        matchDate++;
        if (slot.chip is IBomb) ((IBomb)slot.chip).Explode();
        else slot.HitAndScore();
        SetMode(PlayingMode.Matching);
    }

    /// <summary>The line(s) of three or more of one colour through the chip of slot (universal chips join any colour), or null.</summary>
    internal virtual Solution MatchAnaliz(Slot slot) {
        if (!slot) return null;
        ISlotContent content = slot.GetCurrentContent();
        if (!IsInteractableChip(content) || content.colored == null) return null;
        ItemColor color = content.colored.color;
        if (color == ItemColor.Unknown || color == ItemColor.Uncolored) return null;
        List<ISlotContent> horizontal = Line(slot, color, Side.LEFT, Side.RIGHT);
        List<ISlotContent> vertical = Line(slot, color, Side.BOTTOM, Side.TOP);
        if (horizontal.Count < 3 && vertical.Count < 3) return null;
        Solution solution = new Solution();
        if (horizontal.Count >= 3) solution.contents.AddRange(horizontal);
        if (vertical.Count >= 3) solution.contents.AddRange(vertical.Where(c => !solution.contents.Contains(c)));
        solution.potential = solution.contents.Count;
        return solution;
    }

    List<ISlotContent> Line(Slot slot, ItemColor color, Side back, Side forward) {
        List<ISlotContent> line = new List<ISlotContent> { slot.GetCurrentContent() };
        foreach (Side side in new[] { back, forward })
            for (Slot s = slot[side]; s; s = s[side]) {
                ISlotContent c = s.GetCurrentContent();
                if (!IsInteractableChip(c) || c.colored == null) break;
                if (c.colored.color != color && !ItemColorUtils.IsUniversalColor(c.colored.color)) break;
                line.Add(c);
            }
        return line;
    }

    /// <summary>Every swap that makes a match; with flag, also a tap move (from == to) per clickable chip.</summary>
    public List<Move> FindMoves(bool flag) {
        List<Move> moves = new List<Move>();
        foreach (Slot slot in Slot.allActive.Values.ToList()) {
            foreach (Side side in new[] { Side.RIGHT, Side.TOP }) {
                Slot other = slot[side];
                if (!other || !IsInteractableChip(slot.GetCurrentContent()) || !IsInteractableChip(other.GetCurrentContent()))
                    continue;
                Exchange(slot, other, false);
                Solution a = MatchAnaliz(slot);
                Solution b = MatchAnaliz(other);
                Exchange(slot, other, false);
                if (a == null && b == null) continue;
                Solution solution = new Solution();
                foreach (Solution s in new[] { a, b }) {
                    if (s == null) continue;
                    solution.contents.AddRange(s.contents.Where(c => !solution.contents.Contains(c)));
                    solution.potential += s.potential;
                }
                moves.Add(new Move { from = slot.position, to = other.position, solution = solution });
            }
            if (flag && slot.chip is IClickableChip && ((IClickableChip)slot.chip).IsClickable() && IsInteractableChip(slot.chip)) {
                Solution tap = new Solution { potential = ((IClickableChip)slot.chip).GetPotential() };
                tap.contents.Add(slot.chip);
                moves.Add(new Move { from = slot.position, to = slot.position, solution = tap });
            }
        }
        return moves;
    }

    /// <summary>A chip that may be swapped or matched now: on top of its slot, not falling, not being destroyed.</summary>
    protected bool IsInteractableChip(ISlotContent content) {
        IChip chip = content as IChip;
        return chip && chip.slot && !chip.destroying && !chip.falling && chip.slot.GetCurrentContent() == chip;
    }

    internal override bool IsThereAnyMoves() {
        return FindMoves(true).Count > 0;
    }

    internal override bool IsThereAnySolutions() {
        return Slot.allActive.Values.Any(s => MatchAnaliz(s) != null);
    }

    /// <summary>Hits every chip of every line on the field.</summary>
    internal override IEnumerator DestroySolutions() {
        List<Solution> solutions = Slot.allActive.Values.Select(s => MatchAnaliz(s)).Where(s => s != null).ToList();
        foreach (Solution solution in solutions) {
            HitContext context = new HitContext(solution.contents.Select(c => c.slot).ToList(), HitReason.Matching);
            foreach (ISlotContent content in solution.contents)
                if (content && content.slot) content.slot.HitAndScore(context);
        }
        yield break;
    }

    bool IsPlaying() {
        return SessionInfo.current != null && SessionInfo.current.isPlaying && SessionInfo.current.rule == this;
    }

    /// <summary>Exchanges the chips of two slots; moved chips are reparented to slide to their new slot.</summary>
    static void Exchange(Slot a, Slot b, bool move) {
        IChip chip = a.chip;
        a.chip = b.chip;
        b.chip = chip;
        foreach (Slot s in new[] { a, b })
            if (s.chip) {
                s.chip.slot = s;
                if (move) s.chip.transform.SetParent(s.transform, true);
            }
    }
}
