/*
 * Caches the IMapLighting components under a map location so the map displayer can gather them
 * from every location on each lighting refresh; Start and CreateButtons empty the cache, which
 * makes the next collection rescan the children.
 */
using UnityEngine;
using System.Collections.Generic;

using Union.Visuals;

public class HalloMapLocation : HorizontalMapLocation
{
    public void SetLightingDirty(bool isForcedToLookForLightingElements = false)
    {
        this.isLightingDirty = true;

        if (isForcedToLookForLightingElements)
        {
            this.lightingElements = new IMapLighting[0];
        }
    }

    public List<IMapLighting> CollectLightingElements(List<IMapLighting> result = null)
    {
        // Passing a list appends to it, which is how the displayer merges several locations into
        // one list.
        if (result == null)
        {
            result = new List<IMapLighting>();
        }

        this.isLightingDirty = false;

        if (this.lightingElements.Length <= 0)
        {
            // GetComponentsInChildren returns active children only, so elements activated
            // later need SetLightingDirty(true).
            this.lightingElements = this.transform.GetComponentsInChildren<IMapLighting>();
        }

        foreach (IMapLighting item in this.lightingElements)
        {
            result.Add(item);
        }

        return result;
    }

    public override void Start()
    {
        base.Start();

        this.SetLightingDirty(true);
    }

    public override void CreateButtons()
    {
        base.CreateButtons();

        this.SetLightingDirty(true);
    }

    // Variables

    private bool isLightingDirty = false;

    private IMapLighting[] lightingElements = new IMapLighting[0];
}
