/*
 * Autoplayer for MatchPairEvolveRule, plus an empty serializable EvolveChipSelection class. While
 * autoplay for benefit measuring or full game is on, each pass waits for the rule's Wait mode. It
 * then picks chips and makes at most one move before pausing a second. During a highlighting
 * dialogue it uses the highlighted chips; otherwise it asks the rule for matching chips. A lone
 * coin is collected, and at least MatchNumber chips are joined.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Union;
using System.Linq;
using Yurowm.GameCore;

[System.Serializable]
public class EvolveChipSelection {
}
public class MatchPairEvolveAIPlayer : AIPlayer {

    public override bool IsSuitableFor(SessionInfo session) {
        return session.rule is MatchPairEvolveRule;
    }

    public override IEnumerator Work(SessionInfo session) {
        var rule = session.rule as MatchPairEvolveRule;

        while (!session.IsFinished) {
            // With neither autoplay flag set, this loop is skipped and the outer loop only waits a
            // second at a time until the session ends.
            while (UIAutoplayer.IsAutoplayingForBenefitMeasuring || UIAutoplayer.IsAutoplayingForFullGame) {
                // A dialogue shaded for the autoplayer ends this attempt, and the next one comes a
                // second later.
                if (Dialogue.IsShowing && ALVAVODialogue.IsShadedForAutoplayer)
                    break;

                if (rule.GetMode() != PlayingMode.Wait) {
                    yield return null;
                    continue;
                }

                List<EvolveChip> chips = null;
                
                if (rule.isHighlighting && Dialogue.IsShowing) {
                    chips = new List<EvolveChip>();
                    // Places are taken in order and empty ones skipped, stopping once MatchNumber
                    // chips are gathered.
                    foreach (EvolveChipPlace place in rule.highlightingChipPlaces) {
                        if (chips.Count >= rule.MatchNumber)
                            break;
                        if (place.Chip != null)
                            chips.Add(place.Chip);
                    }
                } else if (Dialogue.IsShowing) {
                    yield return null;
                    continue;
                }

                if (chips == null)
                    chips = rule.FindMatchingChips(true, true);

                if (chips.Count == 1) {
                    var chip = chips[0];
                    if (chip.IsCoin) {
                        rule.KillHighlight();
                        rule.SelectChip(chip.Place);
                        rule.MovePlaceToTop(chip.Place);
                        chip.CollectCoin();
                    }
                } else if (chips.Count >= rule.MatchNumber) {
                    rule.KillHighlight();
                    rule.Joining(chips.ToArray());
                }
                // Any other count makes no move, for example two chips when MatchNumber is three,
                // or one chip that is not a coin.
                break;
            }

            yield return new WaitForSeconds(1);
        }
    }
}
