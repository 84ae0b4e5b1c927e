// Stand-in for the match-three kit's Solution: a found match.
using System.Collections.Generic;

/// <summary>A match: the contents it removes and its worth (potential).</summary>
public class Solution {
    public int potential;
    public List<ISlotContent> contents = new List<ISlotContent>();
}
