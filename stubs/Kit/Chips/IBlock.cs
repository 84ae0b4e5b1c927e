// Stand-in for the match-three kit's IBlock: base of the blocks that cover a slot.
using System.Collections;

/// <summary>A block over a slot; a chip may stay under it when CanItContainChip().</summary>
public abstract class IBlock : ISlotContent, ISounded {
    public virtual bool CanItContainChip() {
        return false;
    }

    public virtual IEnumerator GetSoundNames() {
        yield break;
    }
}
