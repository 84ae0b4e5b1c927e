// Stand-in for the match-three kit's IBooster (base of the boosters a session can use) and its boosters.
/// <summary>A booster, bought as the user item itemID.</summary>
public abstract class IBooster {
    public ItemID itemID;
}

/// <summary>A booster a level design offers; each session of the level holds one.</summary>
public class Booster : IBooster {
}
