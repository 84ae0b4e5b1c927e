/*
 * Slot highlight that hands the actual drawing to the current session's MatchPairEvolveRule. Show
 * asks the rule to highlight the slots, plays the Show animation and, if autohide is set, starts
 * Autohide. Hide plays the Hide animation, clears the rule's highlight and marks itself hidden,
 * then kills itself when asked. Autohide waits until the active interaction limit type differs
 * from the one captured when it started, then runs Hide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Yurowm.GameCore;

public class EvolveSlotHighlight : SlotHighlight
{
    /// <summary>
    /// Casts on every access: a null rule yields null, while a rule of another type throws.
    /// </summary>
    public MatchPairEvolveRule Rule => (MatchPairEvolveRule)SessionInfo.current.rule;

    public override void Initialize()
    {
        base.Initialize();
    }

    public override IEnumerator Show(List<int2> slots)
    {
        Rule.ShowHighlightOnSlots(slots, autohide);
        
        hidden = false;
        yield return animator.PlayAndWait("Show");
        if (autohide)
            StartCoroutine(Autohide());
    }

    public override IEnumerator Hide(bool kill = false)
    {
        // Skipping when already hidden keeps repeated Hide calls from replaying the animation or
        // clearing the rule twice.
        if (!hidden)
        {
            yield return animator.PlayAndWait("Hide");
            Rule.HideHighlight();
            hidden = true;
        }
        if (kill)
            Kill();
    }

    protected override IEnumerator Autohide()
    {
        ActionLimitInteractionAdvanced.LimitTypes limitType = ActionLimitInteractionAdvanced.activeLimitType;

        if (Rule != null)
        {
            int targetCounter = Rule.GetTargetCounter();
            while (true)
            {
                // If the captured type was NoActive, only the rule becoming null ends this loop.
                if (Rule == null || limitType != ActionLimitInteractionAdvanced.LimitTypes.NoActive && ActionLimitInteractionAdvanced.activeLimitType != limitType)
                    break;
                    
                yield return 0;
            }
        }
        else if (limitType != ActionLimitInteractionAdvanced.LimitTypes.NoActive)
        {
            while (true)
            {
                if (ActionLimitInteractionAdvanced.activeLimitType != limitType)
                    break;
                    
                yield return 0;
            }
        }

        yield return StartCoroutine(Hide());
    }
}
