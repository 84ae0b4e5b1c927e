// Stand-in for the match-three kit's IBomb interface.
using System.Collections.Generic;

/// <summary>A chip that explodes over a set of slots.</summary>
public interface IBomb {
    void Explode();
    List<int2> GetExplodingSlots();
}
