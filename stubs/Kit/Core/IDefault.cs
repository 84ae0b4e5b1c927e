// Stand-in for the kit's IDefault marker interface.
/// <summary>Marks a ready-to-use implementation (chip physics, complete bonus).</summary>
public interface IDefault {
}
