// Stands in for the match-three kit's BerryStoreItem: the view of one store item with its buy button.
using UnityEngine;
using UnityEngine.UI;

/// <summary>Shows a store item and asks the store to buy it when its button is clicked.</summary>
public class BerryStoreItem : MonoBehaviour {

    public BerryStore.Item item;
    public Text title;
    public Text price;
    public Button buyButton;

    bool wired = false;

    public virtual void Refresh() {
        if (title)
            title.text = item.id;
        if (price)
            price.text = item.cost.ToString();
        if (buyButton && !wired) {
            wired = true;
            buyButton.onClick.AddListener(() => BerryStore.main.Purchase(item));
        }
    }
}
