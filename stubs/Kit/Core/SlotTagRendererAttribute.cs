// Stand-in for the kit's SlotTagRenderer attribute: the tag a slot modifier shows in a text view of the field.
/// <summary>One-letter tag and console colours of a slot modifier in a text view of the field; nothing here reads them.</summary>
public class SlotTagRendererAttribute : System.Attribute {
    public SlotTagRendererAttribute(char tag, System.ConsoleColor foreground, System.ConsoleColor background) {
    }
}
