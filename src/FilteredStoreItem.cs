/// <summary>
/// Store item view of FilteredStore; itemBasic is the cheapest item of the same group.
/// </summary>
public class FilteredStoreItem : BerryStoreItem {
    public BerryStore.Item itemBasic;
}
