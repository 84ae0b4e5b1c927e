// Stand-in for the kit's IClickableChip interface (chips that act when tapped).
/// <summary>A chip that a tap sets off; GetPotential values the tap for the AI.</summary>
public interface IClickableChip {
    bool IsClickable();
    int GetPotential();
}
