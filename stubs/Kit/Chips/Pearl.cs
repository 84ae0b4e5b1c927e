// Stand-in for the match-three kit's Pearl: a collectible chip.
/// <summary>A pearl: a chip without colour, collected by a CollectionGoal when destroyed.</summary>
public class Pearl : IChip {
}
