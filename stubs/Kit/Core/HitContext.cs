// Stand-in for the match-three kit's HitContext.
using System.Collections.Generic;

/// <summary>The group of slots hit together and the reason.</summary>
public class HitContext {
    public List<Slot> group;
    public HitReason reason;

    public HitContext(List<Slot> group, HitReason reason) {
        this.group = group;
        this.reason = reason;
    }
}
