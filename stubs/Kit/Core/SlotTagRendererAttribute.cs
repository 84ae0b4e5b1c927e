// Stand-in for the kit's SlotTagRenderer attribute: the tag a slot modifier shows in a text view of the field.
/// <summary>One-letter tag and console colours of a slot modifier in a text view of the field.</summary>
[System.AttributeUsage(System.AttributeTargets.Class)]
public class SlotTagRendererAttribute : System.Attribute {
    public readonly char tag;
    public readonly System.ConsoleColor foreground;
    public readonly System.ConsoleColor background;

    public SlotTagRendererAttribute(char tag, System.ConsoleColor foreground, System.ConsoleColor background) {
        this.tag = tag;
        this.foreground = foreground;
        this.background = background;
    }
}
