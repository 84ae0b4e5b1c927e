/*
 * Serializable data pairing an item color with its set of evolve-chip steps.
 */
using System;
using UnityEngine;

[Serializable]
public class EvolveChipColor
{
    public ItemColor   Color = ItemColor.Uncolored;
    public EvolveChipStep[]   Steps;
}
