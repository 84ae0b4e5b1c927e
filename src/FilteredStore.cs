/*
 * Builds a filtered shop list inside a UI layout. Groups from the shared BerryStore are picked by
 * substring filters on their ids and ordered by which group filter matched. Each kept group is
 * spawned as a header prefab followed by its matching item prefabs. OnEnable and Start both
 * rebuild through FillTheStore, which first destroys earlier group and item children, so repeated
 * fills don't stack copies. In booster mode the item filters narrow to the current session's
 * boosters, and the list is cleared on disable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Union;
using Union.Common;
using UnityEngine;
using Yurowm.GameCore;

public class FilteredStore : MonoBehaviour {

    public UnityEngine.UI.LayoutGroup Container;
    public bool IsFilteringForBoostersInTheGame;
    /// <summary>
    /// Order matters: a group matching filter k goes into sort bucket k, so groups are shown in the
    /// order of this array.
    /// </summary>
    public string[] GroupFilters = new string[0];

    public string[] ItemFilters = new string[0];
    /// <summary>
    /// Appended unchanged to the booster-derived item filters; unlike GroupFilters and ItemFilters
    /// they are not lower-cased in Start.
    /// </summary>
    public string[] ItemFiltersAlways = new string[0];

    public string storeItemContent = string.Empty;
    public string storeGroupContent = string.Empty;

    public void Start() {
        // Lower-cased and trimmed once, then the store is filled again (OnEnable filled it first).
        // The exact item match further down uses ==, which is case-sensitive.
        for (int k = 0; k < GroupFilters.Length; k++) GroupFilters[k] = GroupFilters[k].ToLower().Trim();
        for (int k = 0; k < ItemFilters.Length; k++) ItemFilters[k] = ItemFilters[k].ToLower().Trim();
        FillTheStore();
        MonoBehaviourAssistant<BerryStore>.main.InitializePurchasing();
    }

    public void OnEnable() {
        FillTheStore();
    }

    public void OnDisable() {
        if (IsFilteringForBoostersInTheGame)
            CleanTheStore();
    }

    public void CleanTheStore() {
        Container.DestroyChildren<BerryStoreItem>();
        Container.DestroyChildren<BerryStoreGroup>();
    }

    public void FillTheStore() {
        BerryStore store = MonoBehaviourAssistant<BerryStore>.main;

        if (!Container)
            return;

        // A non-empty local content key overrides the store's default key; a missing container or
        // either missing prefab stops before anything is cleared.
        BerryStoreItem itemPrefab = Content.GetPrefab<BerryStoreItem>(
            string.IsNullOrEmpty(storeItemContent) ? store.storeItemContent : storeItemContent);

        if (!itemPrefab)
            return;

        BerryStoreGroup groupPrefab = Content.GetPrefab<BerryStoreGroup>(
            string.IsNullOrEmpty(storeGroupContent) ? store.storeGroupContent : storeGroupContent);

        if (!groupPrefab)
            return;

        CleanTheStore();

        // For sorting
        List<BerryStore.Group>[] sortGroups = new List<BerryStore.Group>[GroupFilters.Length + 1];
        for (int k = 0; k < sortGroups.Length; k++)
            sortGroups[k] = new List<BerryStore.Group>();

        string[] itemfilters = ItemFilters;
        // Booster mode replaces the item filters with each ItemFilters entry whose text contains,
        // or is contained in, a session booster id, ignoring case. Only the first matching filter
        // per booster is taken, then ItemFiltersAlways is appended. For example, booster Bomb and
        // filter bomb_pack give bomb_pack. If both sources come out empty, no item filtering is
        // done.
        if (IsFilteringForBoostersInTheGame && SessionInfo.current != null && SessionInfo.current.mBoostersInTheGame.Count > 0) {
            List<string> filterByBoosters = new List<string>();
            if(itemfilters.Length > 0) {
                foreach (IBooster booster in SessionInfo.current.mBoostersInTheGame) {
                    string boosterID = booster.itemID.ToString();
                    for (int k = 0; k < itemfilters.Length; k++) {
                        if (boosterID.IndexOf(itemfilters[k], StringComparison.OrdinalIgnoreCase) >= 0 ||
                            itemfilters[k].IndexOf(boosterID, StringComparison.OrdinalIgnoreCase) >= 0) {
                            filterByBoosters.Add(itemfilters[k]);
                            break;
                        }
                    }
                }
            }

            if (ItemFiltersAlways.Length > 0) {
                foreach (string filters in ItemFiltersAlways) {
                    filterByBoosters.Add(filters);
                }
            }

            itemfilters = filterByBoosters.ToArray();
        }

        foreach (BerryStore.Group group in store.groups) {
            List<BerryStore.Item> items = store.items.Where(x => x.group == group).ToList();
            if (items.Count == 0) continue;

            int sortIndex = -1;

            if (GroupFilters.Length > 0) {
                bool found = false;
                for (int k = 0; k < GroupFilters.Length; k++) {
                    string filter = GroupFilters[k];

                    // The first filter found in the group id wins, unless it starts with life,
                    // coins or free and the matching ALVAVOService switch is off; then the next
                    // filter is tried. With filters {coins, life}, group life_pack goes to bucket
                    // 1, after the coins groups.
                    if (group.id.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0) {
                        if (filter.StartsWith("life") && !ALVAVOService.IsLife) continue;
                        if (filter.StartsWith("coins") && !ALVAVOService.IsCoinStore) continue;
                        if (filter.StartsWith("free") && !ALVAVOService.IsFreeCoin) continue;

                        sortIndex = k;
                        found = true;
                        break;
                    }
                }

                if (!found)
                    continue;
            }

            // A group is kept if any of its items contains any item filter as a substring; the
            // per-item check when spawning uses exact equality instead.
            if (itemfilters.Length > 0) {
                bool found = false;
                foreach (BerryStore.Item item in items) {
                    for (int k = 0; k < itemfilters.Length; k++)
                        if (item.id.IndexOf(itemfilters[k], StringComparison.OrdinalIgnoreCase) >= 0)
                            found = true;
                }

                if (!found)
                    continue;
            }

            if (sortIndex < 0) sortIndex = 0;

            sortGroups[sortIndex].Add(group);
        }
        
        List<BerryStore.Group> toSpawn = new List<BerryStore.Group>();
        for (int k = 0; k < sortGroups.Length; k++) {
            toSpawn.AddRange(sortGroups[k]);
        }

        foreach (BerryStore.Group group in toSpawn) {
            List<BerryStore.Item> items = store.items.Where(x => x.group == group).ToList();
            if (items.Count == 0) continue;

            // The header is parented before its items, so it sits above them in the layout's
            // sibling order.
            BerryStoreGroup _group = Instantiate(groupPrefab);
            _group.group = group;
            _group.name = "Group " + group.id;

            _group.transform.SetParent(Container.transform);
            // SetParent keeps world scale by default, so the local scale is reset after
            // reparenting.
            _group.transform.localScale = Vector3.one;

            // Basic item
            BerryStore.Item itemBasic = null;
            foreach (BerryStore.Item item in items) {
                if (itemBasic == null)
                    itemBasic = item;
                else {
                    if (item.cost < itemBasic.cost)
                        itemBasic = item;
                }
            }

            foreach (BerryStore.Item item in items) {
                if (itemfilters.Length > 0) {
                    bool found = false;
                    for (int k = 0; k < itemfilters.Length; k++)
                        if (itemfilters[k] == item.id) {
                            found = true;
                            continue;
                        }

                    if (!found)
                        continue;
                }

                // The item prefab must actually be a FilteredStoreItem, or this cast throws.
                FilteredStoreItem _item = (FilteredStoreItem)Instantiate(itemPrefab);
                _item.item = item;
                _item.itemBasic = itemBasic;
                _item.name = "Item " + item.id;

                _item.transform.SetParent(Container.transform);
                _item.transform.localScale = Vector3.one;
                _item.Refresh();
            }

            _group.Refresh();
        }
    }
}
