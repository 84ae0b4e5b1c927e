// Stand-in for the match-three kit's IBooster: base of the boosters a session can use.
/// <summary>A booster, bought as the user item itemID.</summary>
public abstract class IBooster {
    public ItemID itemID;
}
