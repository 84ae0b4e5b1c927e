// Stands in for the match-three kit's BerryStoreGroup: the view of one store group.
using UnityEngine;
using UnityEngine.UI;

/// <summary>Shows a store group's name and description.</summary>
public class BerryStoreGroup : MonoBehaviour {

    public BerryStore.Group group;
    public Text title;
    public Text description;

    public virtual void Refresh() {
        if (title)
            title.text = group.Name;
        if (description)
            description.text = group.Descrition;
    }
}
