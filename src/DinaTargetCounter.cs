using UnityEngine;

/// <summary>
/// Goal counter whose number sits on its own object, so subclasses can hide and show it.
/// </summary>
public class DinaTargetCounter : TargetCounter {
    public GameObject CounterObject;
}
