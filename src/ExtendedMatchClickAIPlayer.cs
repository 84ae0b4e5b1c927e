/*
 * An AI player for click-to-match sessions. It waits, then picks how moves are chosen: best-scored
 * when autoplaying, otherwise by asking through a question dialog. It then plays at most one move
 * per pass, with one second between passes, until the session finishes. In best mode each
 * candidate move's score is the sum of CollectAssessFromMove over its slots. That walk spreads out
 * through straight neighbours, adding weighted assessments from neighbour content, modifiers, bomb
 * blast slots and unfinished level goals. The chosen move is played by starting the rule's Match
 * coroutine on one of its slots, picked at random.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

public class ExtendedMatchClickAIPlayer : AIPlayer {

    /// <summary>
    /// Claims only sessions whose rule is an ExtendedMatchClickRule.
    /// </summary>
    public override bool IsSuitableFor(SessionInfo session) {
        return session.rule is ExtendedMatchClickRule;
    }
    
    /// <summary>
    /// Recursive score for one slot of a move. depth limits how far the walk spreads, and
    /// currentRatio is a percent weight applied to every gain. The ratio drops to a quarter per
    /// step: with defaults it is 100, 25 and 6 at depths 3, 2 and 1, and depth 0 yields 0. move is
    /// only checked for null or empty here.
    /// </summary>
    int CollectAssessFromMove(List<Slot> move, Slot slot, int depth = 3, int currentRatio = 100) {
        if (move == null || slot == null) return 0;
        if (depth <= 0 || currentRatio <= 0) return 0;

        if (move.Count <= 0) return 0;
        // Inactive or empty slots score nothing, which also stops the walk from spreading past
        // them.
        if (!slot.isActiveSlot || slot.GetCurrentContent() == null) return 0;

            int assess = 0;
            
            // Bomb expansion happens only at depth above 1. Each blast slot other than the bomb's
            // own is scored at depth 1, which counts its direct neighbours and goals at the full
            // current ratio but spreads no further.
            if (depth > 1) {
                foreach (var content in slot.Content()) {
                    if (content is IBomb) {
                        List<int2> slots = ((IBomb)content).GetExplodingSlots();
                        foreach (int2 p in slots) {
                            if (p == content.slot.position) continue;
                            if (!Slot.HasSlot(p)) continue;
                            int s = CollectAssessFromMove(move, Slot.all[p], 1, currentRatio);
                            // A blast slot that scores 0 still adds 1, so every blast slot on the
                            // board counts.
                            if (s == 0)
                                s = 1;
                            assess += s;
                        }
                    }
                }
            }
            
            // The walk does not exclude the slot it came from, so the same slot can be scored
            // along several paths.
            foreach (Side side in Utils.straightSides) {
                Slot nextSlot = slot[side];
                if (nextSlot == null) continue;
                
                ISlotContent content = nextSlot.GetCurrentContent();
                if (content != null) {
                    int a = content.GetAssessOnSideOf(slot);
                    
                    // For a block, walks left along a run of adjacent blocks. If the run ends at
                    // an empty slot, rather than at the board edge or a non-block, the assessment
                    // is multiplied by 10. For example, 3 becomes 30, which at ratio 25 adds 7.
                    if (content is IBlock) {
                        bool needPicked = false;
                        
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
                            a *= 10;
                    }
                    
                    // Integer division truncates: at ratio 6 an assessment of 10 adds 0.
                    assess += currentRatio * a / 100;
                }
                
                foreach (ISlotModifier modifier in nextSlot.GetModifiers()) 
                    assess += currentRatio * modifier.GetAssessOnSideOf(slot) / 100;
                
                // Recurses one level shallower at a quarter of the ratio, e.g. 100 / 4 = 25, 25 /
                // 4 = 6.
                assess += CollectAssessFromMove(move, nextSlot, depth - 1, currentRatio / 4);
            }
            
            // Each unfinished goal adds its assessment of this slot, with no partner slot.
            foreach (ILevelGoal goal in SessionInfo.current.GetGoals()) {
                if (goal.IsComplete()) continue;
                
                if (slot.GetCurrentContent() == null) continue;
                
                assess += currentRatio * goal.GetAssess(slot, null) / 100;
            }
            
            return assess;
    }

    /// <summary>
    /// Coroutine that drives play for the session.
    /// </summary>
    public override IEnumerator Work(SessionInfo session) {
        yield return new WaitForSeconds(3f);
        
        MatchClickRule rule = session.rule as MatchClickRule;

        int selectedOption;
        // Autoplay forces option 0. Otherwise the loop polls the question every frame until it is
        // answered. A result other than 0 or 1 leaves selector null and ends the coroutine.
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

        System.Func<List<List<Slot>>, List<Slot>> selector = null;
        switch (selectedOption) {
            case 0:
                // When Slot.interactive is set, only moves whose every slot position is in it are
                // kept. When it is not set and a dialogue is showing, null is returned and the
                // turn is skipped.
                selector = (moves) => {
                    if (Slot.interactive != null) {
                        List<List<Slot>> available = new List<List<Slot>>();
                        foreach (List<Slot> move in moves) {
                            // o counts slots up to the first one that is not interactive, so o <
                            // move.Count means the move has an excluded slot.
                            int o = 0;
                            foreach (Slot slot in move) {
                                if (!Slot.interactive.Contains(slot.position))
                                    break;
                                o++;
                            }
                            if (o < move.Count)
                                continue;
                            available.Add(move);
                        }
                        moves = available;
                    } else if (Dialogue.IsShowing) return null;
                    
                    // Starting at -1 lets a move scoring 0 still be chosen. On ties the earlier
                    // move wins, and an empty list gives null.
                    int max_points = -1;
                    List<Slot> max_move = null;
                    
                    foreach (List<Slot> move in moves) {
                        int points = 0;
                        
                        foreach (Slot slot in move)
                            points += CollectAssessFromMove(move, slot);
                        
                        if (points > max_points) {
                            max_points = points;
                            max_move = move;
                        }
                    }
                    
                    return max_move;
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

            // Plays at most one move per pass, while an autoplay mode for measuring or a full game
            // is on, or without the autoplayer, whose player chose the selection above.
            while ((!UIAutoplayer.IsAutoplayingOn || UIAutoplayer.IsAutoplayingForBenefitMeasuring || UIAutoplayer.IsAutoplayingForFullGame)) {
                // A shaded dialogue for the autoplayer skips this pass without moving.
                if (Dialogue.IsShowing && ALVAVODialogue.IsShadedForAutoplayer) 
                    break;
           
                // Yields frame by frame until the rule is back in Wait mode, then chooses from the
                // moves found at that moment.
                if (rule.GetMode() != PlayingMode.Wait) {
                    yield return 0;
                    continue;
                }

                List<Slot> move = selector(rule.FindMoves(true));
                if (move != null && move.Count > 0)
                    rule.StartCoroutine(rule.Match(Utils.GetRandom(move)));
                break;
            }
            
            yield return new WaitForSeconds(1f);
        }
    }
}
