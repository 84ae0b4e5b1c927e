// Stand-in for the match-three kit's Glass block.
/// <summary>A glass block with a number of layers.</summary>
public class Glass : IBlock {
    public int layer = 1;
}
