/*
 * Plays match-click sessions automatically. It first asks whether moves should be picked by goal
 * score or at random. It then loops forever: it waits for the rule's Wait mode, picks a move
 * group, matches one random slot from it, waits for Wait to end, and pauses one second.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

public class MatchClickAIPlayer : AIPlayer {

    public override bool IsSuitableFor(SessionInfo session) {
        // The extended rule is turned away here even if it also passes the MatchClickRule test.
        return !(session.rule is ExtendedMatchClickRule) && session.rule is MatchClickRule;
    }

    public override IEnumerator Work(SessionInfo session) {
        MatchClickRule rule = session.rule as MatchClickRule;

        Question.main.Ask("AI", "How to select the move?", "Best of avaliale", "Randomly");
        while (Question.main.Wait())
            yield return 0;

        System.Func<List<List<Slot>>, List<Slot>> selector = null;
        switch (Question.main.GetResult()) {
            // A move's score is each of its slots assessed by every incomplete goal, all summed;
            // the highest-scoring move wins.
            case 0: selector = moves => {
                    var goals = SessionInfo.current.GetGoals().Where(g => !g.IsComplete());

                    return moves.GetMax(m => m.Sum(s => goals.Sum(g => g.GetAssess(s))));
                };
                break;
            case 1: 
                selector = moves => moves.GetRandom();
                break;
        }
        
        // Any answer other than 0 or 1 leaves the selector null, so the AI stops.
        if (selector == null)
            yield break;
        
        while (true) {
            while (rule.GetMode() != PlayingMode.Wait)
                yield return 0;

            List<Slot> move = selector(rule.FindMoves());                    
            rule.StartCoroutine(rule.Match(move.GetRandom()));
            while (rule.GetMode() == PlayingMode.Wait)
                yield return 0;
            yield return new WaitForSeconds(1);
        }
    }
}
