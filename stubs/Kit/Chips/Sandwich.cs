// Stand-in for the match-three kit's Sandwich block.
/// <summary>A sandwich block with a number of layers.</summary>
public class Sandwich : IBlock {
    public int layer = 1;
}
