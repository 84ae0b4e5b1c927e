// Stands in for the match-three kit's UIAssistant: switches the UI pages (CPanels) by name.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The UI root. UImodules are the persistent UI roots of the scene; the pages are the CPanels
/// directly under them, known by their object names. ShowPage shows one page and hides the others.
/// </summary>
public class UIAssistant : MonoBehaviourAssistant<UIAssistant> {

    public List<CPanel> UImodules = new List<CPanel>();

    CPanel currentPage;

    public void ShowPage(string name) {
        CPanel page = null;
        foreach (CPanel panel in GetPages())
            if (panel.name == name) {
                page = panel;
                break;
            }
        if (!page)
            return;
        foreach (CPanel panel in GetPages())
            if (panel != page && panel.gameObject.activeSelf)
                panel.SetVisible(false);
        page.SetVisible(true);
        currentPage = page;
    }

    /// <summary>The page shown last; before any ShowPage, the first active page.</summary>
    public CPanel GetCurrentPage() {
        if (currentPage)
            return currentPage;
        foreach (CPanel panel in GetPages())
            if (panel.gameObject.activeSelf)
                return panel;
        return null;
    }

    List<CPanel> GetPages() {
        List<CPanel> pages = new List<CPanel>();
        foreach (CPanel module in UImodules) {
            if (!module)
                continue;
            foreach (Transform child in module.transform) {
                CPanel page = child.GetComponent<CPanel>();
                if (page)
                    pages.Add(page);
            }
        }
        return pages;
    }
}
