// Stands in for the match-three kit's BerryStore: the in-app store's groups and items; its billing is a stand-in that never pays.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The store's catalogue (groups and their items, set in the scene) and its billing. Billing is a
/// stand-in: it never connects, so the store stays unavailable and nothing is ever paid.
/// </summary>
public class BerryStore : MonoBehaviourAssistant<BerryStore> {

    [Serializable]
    public class Group {
        public string id;
        public bool localized;
        public string localization_Name;
        public string localization_Description;
        public string Name;
        public string Descrition;
    }

    [Serializable]
    public class Item {
        public Group group;
        public string id;
        public int cost;
        /// <summary>What a paid purchase credits, and how many.</summary>
        public ItemID itemID;
        public int count;
    }

    /// <summary>Content names of the default item and group views.</summary>
    public string storeItemContent;
    public string storeGroupContent;

    public List<Group> groups = new List<Group>();
    public List<Item> items = new List<Item>();

    /// <summary>True once billing is connected; the stand-in never connects.</summary>
    public bool available { get; private set; }

    /// <summary>Would connect the billing service; the stand-in has none, so the store stays unavailable.</summary>
    public void InitializePurchasing() {
        available = false;
    }

    /// <summary>The buy request of an item view: the store is never available, so it is refused and nothing is paid.</summary>
    public void Purchase(Item item) {
        Debug.Log("Store: " + item.id + " not bought, the store is unavailable");
    }
}
