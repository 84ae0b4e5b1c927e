// Stand-in for the match-three kit's IChipPhysic: where a chip falls to.
using UnityEngine;

/// <summary>
/// Falling rule of a level (the design's physic attribute names the class; none: straight falling,
/// sliding diagonally past a slot that nothing can enter from above).
/// </summary>
public abstract class IChipPhysic {
    /// <summary>Can a chip fall into this slot: an empty active slot with gravity that may hold a chip.</summary>
    public static bool IsAvailableForFalling(Slot slot) {
        return slot && slot.isActiveSlot && slot.gravity && !slot.chip && (!slot.block || slot.block.CanItContainChip());
    }

    /// <summary>The slot the chip of currentSlot falls into now, or null.</summary>
    public abstract Slot GetFallingSlot(Slot currentSlot);

    /// <summary>The physic named by a design (a class name), or the straight falling for none.</summary>
    internal static IChipPhysic Create(string name) {
        return string.IsNullOrEmpty(name) ? new Straight() : Yurowm.GameCore.Utils.Create<IChipPhysic>(name);
    }

    /// <summary>Down if free; else diagonally down into a slot whose upper neighbour lets nothing through.</summary>
    class Straight : IChipPhysic {
        public override Slot GetFallingSlot(Slot currentSlot) {
            Slot bottom = currentSlot[Side.BOTTOM];
            if (IsAvailableForFalling(bottom)) return bottom;
            foreach (Side side in new[] { Side.BOTTOMLEFT, Side.BOTTOMRIGHT }) {
                Slot target = currentSlot[side];
                if (!IsAvailableForFalling(target)) continue;
                Slot above = target[Side.TOP];
                if (above && (!above.gravity || (above.block && !above.block.CanItContainChip())))
                    return target;
            }
            return null;
        }
    }
}
