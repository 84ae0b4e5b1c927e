// Stand-in for the GloballyAccessable editor attribute (no effect outside the editor).
/// <summary>Marks a class as reachable from the kit's editors; no effect at run time.</summary>
public class GloballyAccessableAttribute : System.Attribute {
}
