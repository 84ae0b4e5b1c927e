using UnityEngine.UI;

/// <summary>
/// Store item view of FilteredStore; itemBasic is the cheapest item of the same group. The title is
/// the language text of the item's ItemID with its {count} tags filled for the item's count, and
/// bonus shows how much more the item gives per cost than the basic one.
/// </summary>
public class FilteredStoreItem : BerryStoreItem {
    public BerryStore.Item itemBasic;
    public Text bonus;

    public override void Refresh() {
        base.Refresh();
        if (title)
            title.text = ALVAVOService.FormatTextByCounter(ALVAVOService.GetFormatedLanguage("Store_" + item.itemID), "count", item.count);
        if (bonus) {
            // Example: 10 coins for 1 beside a basic 5 for 1 gives "+100%".
            int percent = 0;
            if (itemBasic != null && item.cost > 0 && itemBasic.cost > 0 && itemBasic.count > 0)
                percent = item.count * itemBasic.cost * 100 / (item.cost * itemBasic.count) - 100;
            bonus.text = percent > 0 ? "+" + percent + "%" : string.Empty;
        }
    }
}
