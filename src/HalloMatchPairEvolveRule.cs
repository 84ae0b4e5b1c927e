/// <summary>
/// Pair-and-evolve rule of the Hallo game.
/// </summary>
public class HalloMatchPairEvolveRule : MatchPairEvolveRule
{
}
