/// <summary>
/// Collection goal that counts everything the base goal accepts, plus any EvolveChip that is not a
/// coin.
/// </summary>
public class EvolveChipCollectionGoal : CollectionGoal
{
	public override bool CheckTargets(ISlotContent content)
	{
		if (base.CheckTargets(content))
			return true;
		
		if (content is EvolveChip)
        {
			EvolveChip chip = (EvolveChip)content;
			if (!chip.IsCoin)
				return true;
        }
		
		return false;
	}
}
