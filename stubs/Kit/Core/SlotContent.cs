// Stand-in for the match-three kit's SlotContent: a content of a design slot (prefab name + parameters).
using System.Collections.Generic;

/// <summary>A content placed in a design slot: the prefab name and its parameters (made on first use).</summary>
public class SlotContent {
    public string name;
    internal Dictionary<string, KitParameter> parameters = new Dictionary<string, KitParameter>();

    public SlotContent(string name) {
        this.name = name;
    }

    public KitParameter this[string key] {
        get { return KitParameter.Get(parameters, key); }
    }

    internal bool Has(string key) {
        return parameters.ContainsKey(key);
    }
}
