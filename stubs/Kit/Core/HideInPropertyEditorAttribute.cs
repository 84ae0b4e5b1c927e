// Stand-in for the kit's HideInPropertyEditor editor attribute (no effect outside the editor).
/// <summary>Hides a member from the kit's property editor; no effect at run time.</summary>
public class HideInPropertyEditorAttribute : System.Attribute {
}
