// Stand-in for the match-three kit's LevelAssistant: the level designs and their selection.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Reads the level files (Resources/Levels) on first use. At Start it calls the service's
/// OnLevelsAreLoaded (when there is an ALVAVOService), selects the current level's design, then
/// onShowingFirstPage.
/// </summary>
public class LevelAssistant : MonoBehaviourAssistant<LevelAssistant> {
    List<LevelDesign> _designs;

    /// <summary>Every design by ascending number.</summary>
    public List<LevelDesign> designs {
        get {
            if (_designs == null) LoadDesigns();
            return _designs;
        }
    }

    void LoadDesigns() {
        _designs = Resources.LoadAll<TextAsset>("Levels")
            .Select(t => LevelDesign.ReadHeader(XDocument.Parse(t.text).Root))
            .OrderBy(d => d.number)
            .ToList();
    }

    void Start() {
        if (designs.Count > 0 && ALVAVOService.main)
            ALVAVOService.Instance.OnLevelsAreLoaded();
        // The current level is selected once the service has set the level statistics.
        if (LevelDesign.selected == null && designs.Count > 0)
            LevelDesign.selected = designs.LastOrDefault(d => d.number <= CurrentUser.main.level) ?? designs[0];
        onShowingFirstPage();
    }

    /// <summary>The design with that number, or null.</summary>
    public LevelDesign GetDesign(int number) {
        return designs.Find(d => d.number == number);
    }

    /// <summary>Selects the design and starts its session.</summary>
    public static void SelectDesign(int number) {
        LevelDesign design = SelectDesignWithLoadOnly(number);
        if (design != null) SessionAssistant.main.StartSession(design);
    }

    /// <summary>Loads and selects the design (LevelDesign.selected); null when there is none.</summary>
    public static LevelDesign SelectDesignWithLoadOnly(int number) {
        LevelDesign design = main.GetDesign(number);
        if (design == null) return null;
        LevelDesign.selected = design.Load();
        return design;
    }

    /// <summary>Called at Start, once the designs are loaded: the kit itself shows nothing more.</summary>
    public virtual void onShowingFirstPage() {
    }
}
