/*
 * When enabled, shows or hides FilteredObject depending on whether the current level rule accepts
 * Filter. It then rebuilds the layout and can update the game camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class FilterByLevelRule : MonoBehaviour {

    public string Filter;
    public Actions Action;

    public Actions DefaultAction;

    public enum Actions
    {
        Activate,
        Deactivate,
    }

    public GameObject FilteredObject;

    public bool IsResizeToGameCamera = false;

    public void OnEnable()
    {
        if (FilteredObject == null)
            return;

        // The loop runs once. Any failed step breaks out and keeps DefaultAction, and Action is
        // used only when the level rule implements ILevelRuleFiltering and accepts Filter.
        Actions act = DefaultAction;
        while (true)
        {
            LevelDesign ld;
            LevelRule lr;
            if (!ALVAVOService.main.GetLevelRuleAndDesign(out ld, out lr))
                break;
            if (lr == null)
                break;
            if (!(lr is ILevelRuleFiltering))
                break;
            if (!(lr as ILevelRuleFiltering).CheckFilter(Filter))
                break;
           
            act = Action;
            break;
        }

        switch (act)
        {
            case Actions.Activate: FilteredObject.SetActive(true); break;
            case Actions.Deactivate: FilteredObject.SetActive(false); break;
        }

        // Forces the layout to recalculate immediately, so toggling the object is reflected in
        // positions right away.
        LayoutGroup layout = GetComponent<LayoutGroup>();
        if (layout != null)
        {
            layout.CalculateLayoutInputHorizontal();
            layout.CalculateLayoutInputVertical();
            layout.SetLayoutHorizontal();
            layout.SetLayoutVertical();
        }
        if (transform is RectTransform)
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);

        if (IsResizeToGameCamera)
            GameCamera.main.OnScreenResize();
    }
}
