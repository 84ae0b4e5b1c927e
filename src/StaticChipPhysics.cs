/*
 * Chip physics under which a chip never has a slot to fall into.
 */
using Yurowm.GameCore;
using UnityEngine;
public class StaticChipPhysics : IChipPhysic, IDefault {
    public override Slot GetFallingSlot(Slot currentSlot) {
        return null;
    }
}
