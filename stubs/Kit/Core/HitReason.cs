// Stand-in for the match-three kit's HitReason enum.
/// <summary>Why a content is hit.</summary>
public enum HitReason {
    Matching = 0,
    BombExplosion = 1
}
