// Stand-in for the match-three kit's Side enum (the eight neighbours of a slot).
/// <summary>Neighbour direction of a slot; TOP is y + 1.</summary>
public enum Side {
    LEFT = 0,
    TOP = 1,
    RIGHT = 2,
    BOTTOM = 3,
    TOPLEFT = 4,
    TOPRIGHT = 5,
    BOTTOMRIGHT = 6,
    BOTTOMLEFT = 7
}
