/*
 * An AI player for the plain swap rule that asks the user how to choose moves, then loops without
 * end: it waits for Wait mode, picks one of the rule's found moves, applies it, and pauses a
 * second.
 */
using System.Collections;
using System.Linq;
using Yurowm.GameCore;
using UnityEngine;
using System;
using System.Collections.Generic;

public class MatchThreeSwapAIPlayer : AIPlayer {

    public override bool IsSuitableFor(SessionInfo session) {
        // Rejected before the base check so that only the plain rule is accepted.
        if (session.rule is ExtendedMatchThreeSwapRule)
            return false;
        return session.rule is MatchThreeSwapRule;
    }

    public override IEnumerator Work(SessionInfo session) {
        MatchThreeSwapRule rule = session.rule as MatchThreeSwapRule;
        Question.main.Ask("AI", "How to select the move?", 
                         "Best of avaliale",
                         "Randomly");
        // Polls once per frame until the question is answered.
        while (Question.main.Wait())
            yield return 0;
        Func<List<MatchThreeSwapRule.Move>, MatchThreeSwapRule.Move> selector = null;
        switch (Question.main.GetResult()) {
            case 0:
                // Each unfinished goal's assessment of every content slot is added to the move's
                // potential, so the score adds onto whatever potential the move already holds.
                selector = moves => {
                    foreach (ILevelGoal goal in SessionInfo.current.GetGoals()) {
                        if (goal.IsComplete())
                            continue;
                        foreach (MatchThreeSwapRule.Move move in moves)
                            move.solution.potential += move.solution.contents.Sum(c => goal.GetAssess(c.slot, null));
                    }
                    return moves.GetMax(m => m.solution.potential);
                };
                break;
            case 1:
                selector = x => x.GetRandom();
                break;
        }

        // Any answer other than 0 or 1 leaves no selector and ends the routine.
        if (selector == null)
            yield break;
        while (true) {
            while (rule.GetMode() != PlayingMode.Wait) 
                yield return 0;
            
            MatchThreeSwapRule.Move move = selector(rule.FindMoves(false));

            // When from equals to, there is no swap: bombs explode, other contents are killed
            // directly, and matchDate is advanced.
            if (move.from == move.to) {
                foreach (ISlotContent match in move.solution.contents)
                    if (match is IBomb)
                        ((IBomb) match).Explode();
                    else match.Kill();
                
                rule.matchDate++;
                yield return 0;
            } else rule.StartCoroutine(rule.SwapByPlayerRoutine(
                Slot.allActive[move.from],
                Slot.allActive[move.to]));
            
            yield return new WaitForSeconds(1.0f);
        }
    }
}
