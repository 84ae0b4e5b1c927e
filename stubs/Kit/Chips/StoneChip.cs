// Stand-in for the match-three kit's StoneChip: a chip that matches nothing.
/// <summary>A stone: a chip without colour, destroyed only by hits.</summary>
public class StoneChip : IChip {
}
