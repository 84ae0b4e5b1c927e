// Stand-in for the match-three kit's SlotSettings: one slot of a level design.
using System.Collections.Generic;

/// <summary>A design slot: its position and the contents placed in it.</summary>
public class SlotSettings {
    public int2 position;
    public List<SlotContent> content = new List<SlotContent>();

    public SlotSettings(int2 position) {
        this.position = position;
    }

    /// <summary>The content of that name, or null.</summary>
    public SlotContent GetModifier(string name) {
        return content.Find(x => x.name == name);
    }
}
