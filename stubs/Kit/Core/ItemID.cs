// Stand-in for the match-three kit's ItemID enum (user items).
/// <summary>Items counted in the user profile.</summary>
public enum ItemID {
    coin = 0,
    benefit = 1
}
