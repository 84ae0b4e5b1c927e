/*
 * Serializable pairing of an item type with its starting count.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable] public class InitialItem
{
    public ItemID type;
    public int initialCount;
}
