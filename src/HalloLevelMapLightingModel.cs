using System;
using UnityEngine;

using Union.Common;

[Serializable]
public class HalloLevelMapLightingModel
{
    /// <summary>
    /// The enum names are turned into strings by ToString and must match a model's Name for
    /// GetModel to find it.
    /// </summary>
    public enum ModelNames
    {
        Default,
        Normal,
        Thin,
        LevelButton,
        ThickUp,
        ThickUpBig,
    }

    // Variables

    /// <summary>
    /// The name of the model. 
    /// The element with the same name must share this model.
    /// </summary>
    public String Name;

    /// <summary>
    /// Where the copied sprite should move relative to its normal (original) position. 
    /// Min(-1): Down - Max(1): Top
    /// </summary>
    [Range(-1, 1)]
    public float MoveY;

    /// <summary>
    /// 0...1
    /// </summary>
    [MinMaxRange(0, 1)]
    public MinMaxRange DistanceRangeToLightDistance = new MinMaxRange(0, 1);

    /// <summary>
    /// Distance or distance modifier. 0...1
    /// </summary>
    [MinMaxRange(0, 10)]
    public MinMaxRange DistanceValueRange = new MinMaxRange(0, 1);

    /// <summary>
    /// 0...1
    /// </summary>
    [MinMaxRange(0, 1)]
    public MinMaxRange TransparencyRangeToLightDistance = new MinMaxRange(0, 1);

    /// <summary>
    /// Transparency or transparency modifier. 0...1
    /// </summary>
    [MinMaxRange(0, 1)]
    public MinMaxRange TransparencyValueRange = new MinMaxRange(0, 1);

    /// <summary>
    /// -1...1
    /// </summary>
    [MinMaxRange(-1, 1)]
    public MinMaxRange SideRangeToLightNormalX = new MinMaxRange(-1, 1);

    /// <summary>
    /// Transparency or transparency modifier. 0...1
    /// </summary>
    [MinMaxRange(0, 1)]
    public MinMaxRange SideTransparencyValueRange = new MinMaxRange(0, 1);
}
