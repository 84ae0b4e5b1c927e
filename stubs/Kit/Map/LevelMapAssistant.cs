// Stands in for the match-three kit's LevelMapAssistant: the level map's pieces and size.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the map's location prefabs in map order; the levels run through their connectors in
/// that order, from level 1.
/// </summary>
public class LevelMapAssistant : MonoBehaviourAssistant<LevelMapAssistant> {

    /// <summary>Height of the map in pixels at 100 pixels per unit.</summary>
    public float mapSize = 1000;
    public List<MapLocation> locations = new List<MapLocation>();

    public int GetLocationCount() {
        return locations.Count;
    }

    /// <summary>Creates the location holding the level (the last one for a level past the map).</summary>
    public MapLocation CreateNewLocationByLevelNumber(int level) {
        int first = 1;
        for (int order = 0; order < locations.Count; order++) {
            int count = locations[order].levelConnectors.Count;
            if (level < first + count || order == locations.Count - 1)
                return CreateNewLocation(order);
            first += count;
        }
        return null;
    }

    /// <summary>Creates the location at a place of the map.</summary>
    public MapLocation CreateNewLocation(int order) {
        int first = 1;
        for (int i = 0; i < order; i++)
            first += locations[i].levelConnectors.Count;
        MapLocation location = Instantiate(locations[order]);
        location.name = locations[order].name;
        location.order = order;
        location.firstLevel = first;
        return location;
    }
}
