/*
 * Serializable per-step look and score for an evolve chip: sprites, icon offset and scale, shadow
 * offset, rotation range, a mini flag, and an optional form drawn as two halves.
 */
using System;
using UnityEngine;

[Serializable]
public class EvolveChipStep
{
    public Sprite BaseSprite;
    public Sprite ShadowSprite;
    public Vector2 IconOffset = Vector2.zero;
    public Sprite ColliderSprite;
    public float IconScale = 1;
    public float ShadowOffset = 1;
    public float RotationRange = 1;
    public bool IsMini;
    public int Score = 1;

    public EvolveChipStepHalves Halves;
}

[Serializable]
public class EvolveChipStepHalves
{
    /// <summary>
    /// The halves count as usable only when both base sprites are set; shadow sprites and offsets
    /// are not checked.
    /// </summary>
    public bool IsValid => Base1Sprite != null && Base2Sprite != null;

    public Sprite Base1Sprite;
    public Sprite Base2Sprite;
    public Sprite Shadow1Sprite;
    public Sprite Shadow2Sprite;
    public Vector2 Base1Offset = Vector2.zero;
    public Vector2 Base2Offset = Vector2.zero;
}
