/*
 * Goal counter that shows the icon picked by a MultiIconIngredientsGoal. It replaces any earlier
 * icon and hides the target node's Image. Its number is hidden when the shown value is "1" and
 * shown again on completion or failure.
 */
using System.Collections;
using UnityEngine;
using Yurowm.GameCore;
using Union.Visuals;
using Union.Common;
using UnityEngine.UI;
using TMPro;

public class TargetCounterMultiIconIngredient : DinaTargetCounter, ITargetCounterByFailed {
    public AnySprite[] Icons = new AnySprite[0];
    public Transform IconContainer;
    public bool IsFailedIcon = false;
    AnySprite icon;

    public void LoadIcon(int iconIndex) {
        icon = Toolkit.Destroy(icon);

        Union.Visuals.AnySprite anyIcon;
        // A negative index picks a random icon. For example, index 4 with 3 icons picks Icons[1].
        if (iconIndex >= 0)
            anyIcon = Icons[iconIndex % Icons.Length];
        else
            anyIcon = Icons.GetRandom();

        icon = Toolkit.InstantiateAndLoad(anyIcon, IconContainer != null ? IconContainer : nodeTarget.transform, false);
        icon.name = "Icon";

        var image = nodeTarget.GetComponent<Image>();
        if (image != null)
            image.enabled = false;
    }

    public override IEnumerator GetAnimationNames() {
        yield return "Complete";
        yield return "Failed";
    }

    public override void SetGoal(ILevelGoal goal) {
        base.SetGoal(goal);
        if (goal is MultiIconIngredientsGoal) {
            LoadIcon(((MultiIconIngredientsGoal)goal).iconIndex);
        }

    }

    public override void Complete() {
        base.Complete();
        CounterObject.SetActive(true);
    }

    public override void ShowValue(string value) {
        base.ShowValue(value);

        // Only the exact string "1" hides the counter. Other values leave its visibility as it
        // was.
        if (value == "1") CounterObject.SetActive(false);
    }

    public override void ShowFailedIfNotComplete() {
        base.ShowFailedIfNotComplete();
        CounterObject.SetActive(true);
    }
}
