using UnityEngine;
using UnityEngine.UI;

public class FilteredStoreGroup : BerryStoreGroup {

    /// <summary>
    /// Localized groups resolve their keys through ALVAVOService. A missing title or description field
    /// is skipped.
    /// </summary>
    public override void Refresh() {
        string groupName = group.localized ? ALVAVOService.GetFormatedLanguage(group.localization_Name) : group.Name;
        string groupDesc = group.localized ? ALVAVOService.GetFormatedLanguage(group.localization_Description) : group.Descrition;

        if (title != null)
            title.text = groupName;

        if (description != null)
            description.text = groupDesc;
    }
}
