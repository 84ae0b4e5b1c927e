// Stand-in for the match-three kit's PlayingMode enum.
/// <summary>Phase of a running session: Wait for input, Gravity (falling), Matching (removing solutions).</summary>
public enum PlayingMode {
    Wait = 0,
    Gravity = 1,
    Matching = 2
}
