// Stand-in for the match-three kit's parameter value (of slot contents and goals).
using System.Collections.Generic;

/// <summary>One named parameter of a design content or goal: an int, a colour, or (kit-side) a name.</summary>
public class KitParameter {
    public int Int { get; set; }
    public ItemColor ItemColor { get; set; }
    internal string text;

    /// <summary>The parameter of that name, made on first use.</summary>
    internal static KitParameter Get(Dictionary<string, KitParameter> parameters, string key) {
        KitParameter p;
        if (!parameters.TryGetValue(key, out p)) {
            p = new KitParameter();
            parameters[key] = p;
        }
        return p;
    }
}
