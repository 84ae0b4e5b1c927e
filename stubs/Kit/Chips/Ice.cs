// Stand-in for the match-three kit's Ice block.
/// <summary>Ice over a slot, holding its chip.</summary>
public class Ice : IBlock {
    public override bool CanItContainChip() {
        return true;
    }
}
