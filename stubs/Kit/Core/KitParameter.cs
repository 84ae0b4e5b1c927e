// Stand-in for the match-three kit's parameter value (of slot contents and goals).
/// <summary>One named parameter of a design content or goal: an int, a colour, or (kit-side) a name.</summary>
public class KitParameter {
    public int Int { get; set; }
    public ItemColor ItemColor { get; set; }
    internal string text;
}
