// Stand-in for the kit's ContentSelector editor attribute (no effect outside the editor).
/// <summary>Shows a prefab picker for the field in the kit's editor; no effect at run time.</summary>
public class ContentSelectorAttribute : System.Attribute {
}
