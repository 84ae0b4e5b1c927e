/*
 * Holder for MultiIconIngredientsGoal. On either kind of setup it spreads DistanceToHolder outward
 * through straight neighbours carrying IngredientPath. Each path slot ends with its step count to
 * the nearest holder.
 */
using System.Linq;
using Union;
using UnityEngine;
using Yurowm.GameCore;

[SlotTagRenderer('A', System.ConsoleColor.Yellow, System.ConsoleColor.Black)]
class MultiIconIngredientHolder : IngredientHolder, INeedToBeSetup {
    void SetupPathDistanceToHolder(Slot slot, int distance) {
        int n = distance + 1;
        foreach (Side side in Utils.straightSides) {
            Slot next = slot.nearSlot[side];
            if (next == null) continue;

            IngredientPath path = (IngredientPath)next.GetModifier(x => x is IngredientPath);
            if (path != null)
                if (path.DistanceToHolder > n || path.DistanceToHolder == IngredientPath.DistanceToHolderNotInitialized) {
                    path.DistanceToHolder = n;
                    SetupPathDistanceToHolder(next, n);
                }

        }
    }

    public static bool IsTagVisible(SlotSettings slot) {
        // Matches any content whose name contains IngredientHolder, not just this class.
        return slot.content.Contains(x => x.name.Contains("IngredientHolder"));
    }

    public override bool IsCompatibleWithGoal(ILevelGoal goal) {
        return goal is MultiIconIngredientsGoal;
    }

    public virtual void OnSetupByContentInfo(Slot slot, SlotContent info) {
        SetupPathDistanceToHolder(slot, 0);
    }

    public virtual void OnSetup(Slot slot) {
        SetupPathDistanceToHolder(slot, 0);
    }
}
