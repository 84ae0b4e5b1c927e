/*
 * A match-three swap rule extended with three behaviours. It adds optional press and release
 * animations on the pressed slot and a click action at the start of every press. Swaps that move
 * an ingredient chip onto a slot without an ingredient path or holder are refused.
 * Universal-colour chips are matched through their neighbours.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

public class ExtendedMatchThreeSwapRule : MatchThreeSwapRule {

    /// <summary>
    /// When true, the pressed slot gets OnPress and later OnUnpress.
    /// </summary>
    public bool IsPressAndReleaseAnimation;
    /// <summary>
    /// Remembers the slot that got OnPress, so the same slot gets OnUnpress even if pressedSlot
    /// changes meanwhile.
    /// </summary>
    Slot pressedSlotForAnim;
    public int IconRangeMin;
    public int IconRangeMax = 1;

    internal override void Control(bool isBegan, bool isPress, bool IsOverUI, Vector2 point) {
        base.Control(isBegan, isPress, IsOverUI, point);

        if (isPress && pressedSlot != null && IsPressAndReleaseAnimation)
        {
            pressedSlotForAnim = pressedSlot;
            pressedSlotForAnim.OnPress();
        }

        if (!isPress && pressedSlotForAnim != null && IsPressAndReleaseAnimation)
        {
            pressedSlotForAnim.OnUnpress();
            pressedSlotForAnim = null;
        }

        // Only at the start of a press on a slot does ClickOn run, after the base handling.
        if (isPress && pressedSlot != null && isBegan)
            StartCoroutine(ClickOn(pressedSlot));
    }

    /// <summary>
    /// An ingredient chip on either side can only be swapped when the other slot has an
    /// IngredientPath or IngredientHolder modifier. Otherwise the swap is dropped silently.
    /// </summary>
    internal override void SwapByPlayer(Slot slot, Side side) {
        var neighbour = slot[side];

        // A missing slot or neighbour ends the swap.
        if (!slot || !neighbour)
            return;

        if (slot.chip is IngredientChip)
        {
            if (!neighbour.GetModifier(x => x is IngredientPath))
            {
                if (!neighbour.GetModifier(x => x is IngredientHolder))
                {
                    return;
                }
            }
        }
        else if (neighbour.chip is IngredientChip)
        {
            if (!slot.GetModifier(x => x is IngredientPath))
            {
                if (!slot.GetModifier(x => x is IngredientHolder))
                {
                    return;
                }
            }
        }
            base.SwapByPlayer(slot, side);
    }

    internal override Solution MatchAnaliz(Slot slot) {
        if (!slot) return null;

        ISlotContent chip = slot.GetCurrentContent();
        if (!IsInteractableChip(chip)) return null;
        IColored colored = chip as IColored;
        IChip c = chip as IChip;
        if (c == null) return null;

        if (colored == null) return null;

        ItemColor color = colored.color;

        // A universal-colour chip is analysed through each interactable, non-universal straight
        // neighbour. The neighbour solution with the highest potential is returned.
        if (ItemColorUtils.IsUniversalColor(color)) {
            List<Slot> neighbours = Utils.straightSides.Select(x => slot[x]).ToList();

            List<Solution> solutions = new List<Solution>();

            foreach (Slot ns in neighbours) {
                if (ns == null) continue;
                ISlotContent nsContent = ns.GetCurrentContent();
                if (!IsInteractableChip(nsContent)) continue;
                IColored nsColored = nsContent as IColored;
                if (nsColored == null) continue;
                ItemColor nsColor = nsColored.color;
                if (ItemColorUtils.IsUniversalColor(nsColor)) continue;

                bool p = c.falling;

                // Clears this chip's falling flag only for the nested analysis, then restores the
                // saved value.
                c.falling = false;
                Solution s = MatchAnaliz(ns);
                c.falling = p;
                if (s != null)
                    solutions.Add(s);
            }

            return solutions.GetMax(x => x.potential);
        } else return base.MatchAnaliz(slot);
    }

}
