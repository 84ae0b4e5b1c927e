// Stand-in for the kit's IShuffled marker interface.
/// <summary>Marks a chip that a shuffle may move (simple chips always may).</summary>
public interface IShuffled {
}
