// Stand-in for the match-three kit's ItemColor enum.
/// <summary>Colour of a chip. Unknown, Uncolored and Universal are not real colours; the real ones start at Purple.</summary>
public enum ItemColor {
    Unknown = 0,
    Uncolored = 1,
    Universal = 2,
    Purple = 3,
    Red = 4,
    Green = 5,
    Blue = 6,
    Yellow = 7,
    Orange = 8
}
