// Stand-in for the match-three kit's Ice block.
/// <summary>Ice over a slot.</summary>
public class Ice : IBlock {
}
