/// <summary>
/// Target counter display that ignores the text passed in; when the current rule is a
/// HalloMatchPairEvolveRule it shows that rule's target counter only if above zero and hides
/// nodeTarget, otherwise it shows empty text.
/// </summary>
public class EvolveChipsTargetCounter : DinaTargetCounter
{
    public override void ShowValue(string value)
    {
        value = string.Empty;

        if (SessionInfo.current != null && SessionInfo.current.rule != null)
            if (SessionInfo.current.rule is HalloMatchPairEvolveRule)
            {
				HalloMatchPairEvolveRule rule = (HalloMatchPairEvolveRule)SessionInfo.current.rule;

				int counter = rule.GetTargetCounter();
				if (counter > 0)
					value = counter.ToString();
				
				if (nodeTarget != null)
				{
					nodeTarget.gameObject.SetActive(false);
				}
            }

        base.ShowValue(value);
    }
}
