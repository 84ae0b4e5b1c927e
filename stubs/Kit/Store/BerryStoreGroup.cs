// Stands in for the match-three kit's BerryStoreGroup: the view of one store group.
using UnityEngine;
using UnityEngine.UI;

/// <summary>Shows a store group's name and description (the game's view fills them).</summary>
public abstract class BerryStoreGroup : MonoBehaviour {

    public BerryStore.Group group;
    public Text title;
    public Text description;

    public abstract void Refresh();
}
