// Stand-in for the match-three kit's ISlotModifier: base of the contents that change a slot's behaviour.
/// <summary>A modifier of a slot (paths, holders); a slot may have several.</summary>
public abstract class ISlotModifier : ISlotContent {
}
