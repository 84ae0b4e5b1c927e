/*
 * Target counter that draws a level-specific icon when its color is set. The setter instantiates
 * one prefab from Icons under nodeTarget, chosen by the current level's icon set index, tints
 * every SetSpriteColor inside it with the new color and hides nodeTarget's own Image.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Union.Common;
using Union.Visuals;

public class TargetCounterMultiIconColor : TargetCounterColor, ITargetCounterByFailed
{
    public bool IsFailedIcon;
    public AnySprite[] Icons = new AnySprite[0];

    public override ItemColor color {
        get {
            return _color;
        }
        set {
            _color = value;
            int setIndex = LevelRuleHelper.Current.GetIconSetIndex();
            // The index wraps over the icons, e.g. set index 4 with two icons selects Icons[0].
            int index = setIndex % Icons.Length;
            AnySprite icon = Toolkit.InstantiateAndLoad<AnySprite>(Icons[index], nodeTarget.transform, false);
            icon.name = "Icon";
            foreach (SetSpriteColor setColor in icon.GetComponentsInChildren<SetSpriteColor>(true))
            {
                setColor.SetColor(_color);
            }
            // The original image is hidden so that only the instantiated icon is visible.
            Image targetIcon = nodeTarget.GetComponent<Image>();
            if (targetIcon != null)
                targetIcon.enabled = false;
        }
    }
    
    /// <summary>
    /// Lists only these two names and does not include the base class's names.
    /// </summary>
    public override IEnumerator GetAnimationNames()
    {
        yield return "Complete";
        yield return "Failed";
    }
}
