// Stand-in for the match-three kit's ItemColorUtils.
/// <summary>Helpers on ItemColor.</summary>
public static class ItemColorUtils {
    /// <summary>The real colours, in the order a level with N colours takes them.</summary>
    internal static readonly ItemColor[] realColors = {
        ItemColor.Red, ItemColor.Green, ItemColor.Blue, ItemColor.Yellow, ItemColor.Purple, ItemColor.Orange
    };

    /// <summary>A universal chip matches any colour.</summary>
    public static bool IsUniversalColor(ItemColor color) {
        return color == ItemColor.Universal;
    }
}
