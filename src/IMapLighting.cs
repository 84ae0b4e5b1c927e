using UnityEngine;

/// <summary>
/// A map object lit by the Hallo map's light as the map camera moves.
/// </summary>
public interface IMapLighting
{
    Vector2 GetLightingCenter();
    void UpdateLighting(HalloLevelMapDisplayer displayer);
}
