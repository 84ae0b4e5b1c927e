/*
 * Level button on a horizontal map. It finds its displayer through a HorizontalLevelMapContent
 * ancestor, and on a click it either lets the displayer start a move or selects the level's
 * design.
 */
using Union;
using UnityEngine;

public class HorizontalLevelButton : LevelButton {

    HorizontalLevelMapContent content;
    public HorizontalLevelMapDisplayer Displayer {
        get { return GetDisplayer(); }
    }

    HorizontalLevelMapDisplayer GetDisplayer() {
        // The found content is cached, but a failed lookup leaves it null, so the parent search
        // runs again on the next call.
        if (content == null) {
            content = Union.Common.Toolkit.GetAnyParent<HorizontalLevelMapContent>(this);
            if (content == null) return null;
        }
        return content.Displayer;
    }

    public override void OnClick() {
        var displayer = GetDisplayer();
        if (displayer == null) return;
        
        if (HorizontalLevelMapDisplayer.IsPlayingAnimations) return;

        // When StartMoveTo reports true the click ends here, so SelectDesign only runs when the
        // displayer declines.
        if (displayer.StartMoveTo(level)) return;

        LevelAssistant.SelectDesign(level);
    }
}
