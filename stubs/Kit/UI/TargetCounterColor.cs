// Stands in for the match-three kit's TargetCounterColor: a goal counter for one chip colour.
using UnityEngine;

/// <summary>A TargetCounter for a colour goal; setting the colour tints the icon node.</summary>
public class TargetCounterColor : TargetCounter {

    protected ItemColor _color;

    /// <summary>Setting it tints every SetSpriteColor under nodeTarget.</summary>
    public virtual ItemColor color {
        get {
            return _color;
        }
        set {
            _color = value;
            if (nodeTarget)
                foreach (SetSpriteColor setColor in nodeTarget.GetComponentsInChildren<SetSpriteColor>(true))
                    setColor.SetColor(_color);
        }
    }
}
