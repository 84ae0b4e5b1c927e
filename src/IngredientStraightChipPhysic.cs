/*
 * Chooses the next slot a chip moves into, picking at random among the candidates. Ingredient
 * chips move only between straight neighbours and never leave a holder. They enter holders, or
 * path slots whose DistanceToHolder is no larger than their own. Other chips use their falling
 * targets but skip holders, and also skip path slots that an adjacent ingredient could move into.
 */
using UnityEngine;
using System.Collections.Generic;
using Yurowm.GameCore;
using System.Linq;

public class IngredientStraightChipPhysic : IChipPhysic, IDefault {
    public override Slot GetFallingSlot(Slot currentSlot) {
        if (currentSlot.chip is IngredientChip) {
            IngredientPath path = (IngredientPath)currentSlot.GetModifier(x => x is IngredientPath);

            // A chip already sitting on a holder has reached its target and gets no falling slot.
            if (currentSlot.CheckModifier(x => x is IngredientHolder)) return null;

            List<Slot> variants = new List<Slot>();

            foreach (Side side in Utils.straightSides) {
                Slot next = currentSlot.nearSlot[side];

                if (next == null) continue;
                if (!IChipPhysic.IsAvailableForFalling(next)) continue;

                if (next.CheckModifier(x => x is IngredientHolder))
                    variants.Add(next);
                else {
                    IngredientPath nextPath = (IngredientPath)next.GetModifier(x => x is IngredientPath);

                    if (nextPath != null) {
                        // Off the path, any path neighbour qualifies. On the path, distance must
                        // not grow: from distance 3, neighbours at 3 or 2 qualify but not 4.
                        if (path == null)
                            variants.Add(next);
                        else if (nextPath.DistanceToHolder <= path.DistanceToHolder)
                            variants.Add(next);
                    }
                }
            }

            return variants.GetRandom();
        }

        IEnumerable<Slot> possible = currentSlot.falling.Values.Where(IChipPhysic.IsAvailableForFalling);

        List<Slot> variations = new List<Slot>();

        foreach (Slot other in possible) {
            if (other == null) continue;


            if (other.CheckModifier(x => x is IngredientHolder)) continue;

            IngredientPath p = (IngredientPath)other.GetModifier(x => x is IngredientPath);

            if (p == null) {
                variations.Add(other);
                continue;
            }

            // good marks a path slot where a neighbouring ingredient is off the path, or is at an
            // equal or greater distance, mirroring the ingredient rule above. Such slots are left
            // free for that ingredient.
            bool good = false;

            foreach (Side side in Utils.straightSides) {
                Slot next = other.nearSlot[side];

                if (next == null) continue;

                if (next.chip is IngredientChip) {
                    IngredientPath pn = (IngredientPath)next.GetModifier(x => x is IngredientPath);

                    if (pn == null) {
                        good = true;
                        break;
                    }

                    if (pn.DistanceToHolder >= p.DistanceToHolder) {
                        good = true;
                        break;
                    }
                }
            }

            if (!good)
                variations.Add(other);
        }

        return variations.GetRandom();
    }
}
