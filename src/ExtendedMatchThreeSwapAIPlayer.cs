/*
 * An AI player for ExtendedMatchThreeSwapRule sessions that follows the same flow as the click
 * player: wait, choose a selection mode, then try one move per pass each second until the session
 * finishes. Scoring here writes into each move's solution.potential instead of returning a value,
 * so best mode changes the Move objects returned by FindMoves before taking the one with the
 * highest potential. A move whose from and to are equal is played by clicking each slot of its
 * solution's contents. Any other move is played as a swap between the two active slots.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

public class ExtendedMatchThreeSwapAIPlayer : AIPlayer {

    public override bool IsSuitableFor(SessionInfo session) {
        return session.rule is ExtendedMatchThreeSwapRule;
    }

    /// <summary>
    /// Adds to move.solution.potential rather than returning a score. It uses the same depth and
    /// ratio scheme as a returned score: weights 100, 25 and 6 at depths 3, 2 and 1.
    /// </summary>
    void CollectAssessFromMove(MatchThreeSwapRule.Move move, Slot slot, int depth = 3, int currentRatio = 100) {
        if (move == null || slot == null) return;
        if (depth <= 0 || currentRatio <= 0) return;
        
        Slot first = Slot.all.Get(move.from);
        Slot second = Slot.all.Get(move.to);
        
        // Bomb expansion applies only to in-place moves (from == to), and only when the walk is at
        // that slot.
        if (first == second && slot == first)
            foreach (ISlotContent content in move.solution.contents) 
                if (content is IBomb) {
                    List<int2> slots = ((IBomb)content).GetExplodingSlots();
                    foreach (int2 p in slots) {
                        if (p == content.slot.position) continue;
                        if (!Slot.HasSlot(p)) continue;
                        // Snapshots the potential before scoring a blast slot at depth 1. If that
                        // scoring added nothing, 1 is added, so each blast slot on the board
                        // counts at least once.
                        int s = move.solution.potential;
                        CollectAssessFromMove(move, Slot.all[p], 1, currentRatio);
                        if (s == move.solution.potential)
                            move.solution.potential++;
                    }
                }
        
        foreach (Side side in Utils.straightSides) {
            Slot nextSlot = slot[side];
            if (nextSlot == null) continue;
            
            ISlotContent content = nextSlot.GetCurrentContent();
            if (content != null) {
                int assess = content.GetAssessOnSideOf(slot);
                
                if (content is IBlock) {
                    bool needPicked = false;
                    
                    // Walks left along adjacent blocks. A run ending at an empty slot multiplies
                    // the assessment by 10, e.g. 3 becomes 30.
                    for (ISlotContent i = content; true; ) {
                        Slot s = i.slot[Side.LEFT];
                        if (s == null) break;
                        
                        ISlotContent s_content = s.GetCurrentContent();
                        if (s_content == null) {
                            needPicked = true;
                            break;
                        }
                        else if (!(s_content is IBlock)) break;
                        
                        i = s_content;
                    }
                    
                    if (needPicked)
                        assess *= 10;
                }
                
                // Integer division truncates small weighted gains to 0, e.g. ratio 6 with
                // assessment 10.
                move.solution.potential += currentRatio * assess / 100;
            }
            
            foreach (ISlotModifier modifier in nextSlot.GetModifiers()) 
                move.solution.potential += currentRatio * modifier.GetAssessOnSideOf(slot) / 100;
            
            // Recurses into the neighbour one level shallower at a quarter of the ratio. The walk
            // can revisit slots, including this one.
            CollectAssessFromMove(move, nextSlot, depth - 1, currentRatio / 4);
        }
        
        foreach (ILevelGoal goal in SessionInfo.current.GetGoals()) {
            if (goal.IsComplete()) continue;
            
            if (slot.GetCurrentContent() == null) continue;
            
            // The two swapped slots give the goal both endpoints (first, second), so it can judge
            // the swap. Any other slot is assessed alone with a null partner.
            if (slot == second && first != null)
                move.solution.potential += currentRatio * goal.GetAssess(first, second) / 100;
            else if (slot == first)
                move.solution.potential += currentRatio * goal.GetAssess(first, second) / 100;
            else move.solution.potential += currentRatio * goal.GetAssess(slot, null) / 100;
        }
    }

    public override IEnumerator Work(SessionInfo session) {
        yield return new WaitForSeconds(3f);
        
        ExtendedMatchThreeSwapRule rule = session.rule as ExtendedMatchThreeSwapRule;

        int selectedOption;
        if (UIAutoplayer.IsAutoplayingOn)
            selectedOption = 0;
        else {
            Question.main.Ask(
                "AI", "How to select the move?",
                "Best of avaliale", "Randomly"
            );
            while (Question.main.Wait())
                yield return 0;
            selectedOption = Question.main.GetResult();
        }
        
        System.Func<List<MatchThreeSwapRule.Move>, MatchThreeSwapRule.Move> selector = null;
        switch (selectedOption) {
            case 0:
                selector = (moves) => {
                    if (Slot.interactive != null) {
                        List<MatchThreeSwapRule.Move> available = new List<MatchThreeSwapRule.Move>();
                        foreach (MatchThreeSwapRule.Move move in moves) {
                            // A move is kept only if both its from and to positions are
                            // interactive.
                            if (!Slot.interactive.Contains(move.from) || !Slot.interactive.Contains(move.to))
                                continue;
                            available.Add(move);
                        }
                        moves = available;
                    } else if (Dialogue.IsShowing) return null;
                    
                    // Scoring starts from every content slot of each move's solution and adds to
                    // whatever potential the move already holds.
                    foreach (MatchThreeSwapRule.Move move in moves)
                        foreach (ISlotContent content in move.solution.contents)
                            CollectAssessFromMove(move, content.slot);
                
                    // Returns null for no moves, otherwise the move with the highest potential.
                    if (moves.Count <= 0) return null;
                    return moves.GetMax(m => m.solution.potential);
                };
                break;
            case 1:
                selector = Utils.GetRandom;
                break;
        }
        if (selector == null)
            yield break;
        
        while (true) {
            if (session.IsFinished) break;

            // Without the autoplayer the player chose the selection above, so the AI moves then too.
            while ((!UIAutoplayer.IsAutoplayingOn || UIAutoplayer.IsAutoplayingForBenefitMeasuring || UIAutoplayer.IsAutoplayingForFullGame)) {
                if (Dialogue.IsShowing && ALVAVODialogue.IsShadedForAutoplayer) 
                    break;
           
                if (rule.GetMode() != PlayingMode.Wait) {
                    yield return 0;
                    continue;
                }
                MatchThreeSwapRule.Move move = selector(rule.FindMoves(true));
                // No move ends the pass without playing.
                if (move == null)
                    break;
                
                // An in-place move is played by starting ClickOn for every slot in its solution's
                // contents.
                if (move.from == move.to) {
                    foreach (ISlotContent content in move.solution.contents)
                        rule.StartCoroutine(rule.ClickOn(content.slot));
                    break;
                }
                // Swap endpoints are looked up among active slots by position.
                rule.StartCoroutine(rule.SwapByPlayerRoutine(Slot.allActive[move.from], Slot.allActive[move.to]));
                break;
            }
            
            yield return new WaitForSeconds(1f);
        }
    }
}
