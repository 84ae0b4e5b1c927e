// Stand-in for the match-three kit's IColored interface.
/// <summary>A content with a colour.</summary>
public interface IColored {
    ItemColor color { get; set; }
}
