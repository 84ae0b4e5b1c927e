/*
 * Keeps the in-level UI frame in step with the level rule. Filter names on the rule decide which
 * top and bottom bars are visible; then the layout is rebuilt and the field area and camera are
 * refreshed. The most recently enabled instance is stored in current so the static RefreshField
 * can reach it. OnEnable sets it and refreshes at once. Each frame, Update shows the story top bar
 * only while a session is playing, no dialogue is showing and the rule passes the Story filter.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GroupedFieldRoot : MonoBehaviour
{
    public LayoutGroup Layout;
    public GameObject TopBarNormal;
    public GameObject TopBarEvolve;
    public GameObject TopBarStory;

    public const string BarFilterForEvolve = "EvolveMenu";
    public const string BarFilterForStory = "Story";
    public GroupedFieldArea FieldArea;

    public GameObject BottomBar;
    public GameObject BottomBarEvolve;

    public const String BottomBarFilterForNoBoosters = "NoBoosters";

    /// <summary>
    /// Assigned in OnEnable and not cleared on disable. RefreshField does nothing until some
    /// instance has been enabled.
    /// </summary>
    public static GroupedFieldRoot current { get; private set; }

    private void UpdateStory()
    {
        RefreshStory();
    }

    private void RefreshStory()
    {
        bool isStory = false;
        if (SessionInfo.current != null && SessionInfo.current.isPlaying && !Dialogue.IsShowing && SessionInfo.current.rule is ILevelRuleFiltering)
        {
            ILevelRuleFiltering levelRuleFiltered = (ILevelRuleFiltering)SessionInfo.current.rule;
            isStory = levelRuleFiltered.CheckFilter(BarFilterForStory);
        }

        if (TopBarStory != null)
        {
            TopBarStory.gameObject.SetActive(isStory);
        }
    }

    public void ExitFromStory(String page)
    {
        SessionAssistant.main.QuitTo(page);
    }

    public static void RefreshField(bool isSoftOnField = false)
    {
        if (current != null)
        {
            current.RefreshFieldInner(isSoftOnField);
        }
    }

    private void RefreshFieldInner(bool isSoftOnField = false)
    {
        // The object is switched on for the whole refresh so the layout and children update even
        // when it is hidden. The saved state is put back at the end.
        var old = this.gameObject.activeSelf;
        this.gameObject.SetActive(true);

        //设置TopBar
        {
            LevelDesign design = null;
            LevelRule rule = null;
            ALVAVOService.Instance.GetLevelRuleAndDesign(out design, out rule);

            // Story outranks Evolve: a Story rule hides both the normal and the evolve bars. The
            // story top bar is hidden here and is left to the per-frame check in RefreshStory.
            if (rule is ILevelRuleFiltering)
            {
                ILevelRuleFiltering levelRuleFiltered = (ILevelRuleFiltering)rule;
                var isStoryRule = levelRuleFiltered.CheckFilter(BarFilterForStory);
                var isEvolveRule = levelRuleFiltered.CheckFilter(BarFilterForEvolve);
                if (TopBarNormal != null)
                {
                    TopBarNormal.gameObject.SetActive(!isEvolveRule && !isStoryRule);
                }

                if (TopBarEvolve != null)
                {
                    TopBarEvolve.gameObject.SetActive(isEvolveRule && !isStoryRule);
                }

                if (TopBarStory != null)
                {
                    TopBarStory.gameObject.SetActive(false);
                }

                //底部
                var hasNoBoosters = levelRuleFiltered.CheckFilter(BottomBarFilterForNoBoosters);
                if (BottomBarEvolve != null)
                {
                    BottomBarEvolve.gameObject.SetActive(isEvolveRule && !isStoryRule);
                }

                if (BottomBar != null)
                {
                    BottomBar.gameObject.SetActive(!isEvolveRule && !hasNoBoosters && !isStoryRule);
                }
            }
            else
            {
                // Rules without filtering fall back to the normal top and bottom bars. TopBarStory
                // is not touched in this branch.
                if (TopBarNormal != null)
                {
                    TopBarNormal.gameObject.SetActive(true);
                }

                if (TopBarEvolve != null)
                {
                    TopBarEvolve.gameObject.SetActive(false);
                }

                //底部
                if (BottomBarEvolve != null)
                {
                    BottomBarEvolve.gameObject.SetActive(false);
                }

                if (BottomBar != null)
                {
                    BottomBar.gameObject.SetActive(true);
                }
            }
        }


        if (Layout == null)
        {
            Layout = GetComponent<LayoutGroup>();
        }

        if (Layout != null)
        {
            // Layout inputs are calculated before positions are set. An immediate rebuild then
            // settles sizes before FieldArea and the camera are refreshed below.
            Layout.CalculateLayoutInputHorizontal();
            Layout.CalculateLayoutInputVertical();
            Layout.SetLayoutHorizontal();
            Layout.SetLayoutVertical();
            if (Layout.transform is RectTransform)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)Layout.transform);
            }
        }

        if (FieldArea != null)
        {
            FieldArea.RefreshContent(isSoftOnField);
        }

        GameCamera.main.OnScreenResize();
        this.gameObject.SetActive(old);
    }

    public void OnEnable()
    {
        current = this;
        RefreshFieldInner();
    }

    public void Update()
    {
        UpdateStory();
    }
}
