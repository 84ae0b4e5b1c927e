// Stand-in for the match-three kit's PreviewType enum (what a goal preview counter shows).
/// <summary>What a goal's preview counter shows: done, the design's target, or the running value.</summary>
public enum PreviewType {
    Complete = 0,
    Target = 1,
    Current = 2
}
