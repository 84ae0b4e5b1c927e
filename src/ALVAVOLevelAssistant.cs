/*
 * Picks the opening screen: with no FirstPage set it defers to the base class; otherwise a saved
 * session is resumed unless FirstPageIsForced, else FirstPage is shown.
 */
using UnityEngine;
using Yurowm.GameCore;

public class ALVAVOLevelAssistant : LevelAssistant
{
    public string FirstPage;

    public bool FirstPageIsForced;

    public override void onShowingFirstPage()
    {
        if (string.IsNullOrEmpty(FirstPage))
        {
            base.onShowingFirstPage();
            return;
        }

        var session = SessionInfo.Load();
        if (session != null && !FirstPageIsForced)
        {
            SessionAssistant.main.StartSession(session);
        }
        else
        {
            UIAssistant.main.ShowPage(FirstPage);
        }
    }
}
