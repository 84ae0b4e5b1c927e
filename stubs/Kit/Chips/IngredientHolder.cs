// Stand-in for the match-three kit's IngredientHolder: the slot modifier that collects ingredients.
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Collects the ingredient that reaches its slot, for a compatible goal: the kit's gravity hits
/// it (no score), and the goal counts it as it goes. No new chip is put into its slot.
/// </summary>
public abstract class IngredientHolder : ISlotModifier {
    public abstract bool IsCompatibleWithGoal(ILevelGoal goal);

    /// <summary>The slot's ingredient rests on a holder compatible with a goal of the session.</summary>
    internal static bool IsReady(Slot slot) {
        IChip chip = slot.chip;
        if (!(chip is IngredientChip) || chip.destroying || chip.falling || SessionInfo.current == null) return false;
        return slot.CheckModifier(m => m is IngredientHolder && SessionInfo.current.GetGoals().Any(((IngredientHolder)m).IsCompatibleWithGoal));
    }

    /// <summary>Collects every ingredient that is ready; true when there was one.</summary>
    internal static bool CollectAll() {
        List<IChip> ready = Slot.allActive.Values.Where(IsReady).Select(s => s.chip).ToList();
        foreach (IChip chip in ready)
            chip.Hit(null);
        return ready.Count > 0;
    }
}
