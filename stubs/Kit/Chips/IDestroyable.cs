// Stand-in for the match-three kit's IDestroyable interface.
using System.Collections;

/// <summary>A content with its own destroy routine and score.</summary>
public interface IDestroyable {
    int destroyReward { get; }
    IEnumerator Destroying();
}
