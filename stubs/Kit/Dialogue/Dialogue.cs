// Stands in for the match-three kit's Dialogue: a level extension running its steps (ActionInfo) in order.
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// A dialogue: its steps are read from its extension XML (element name = step class), and Showing
/// runs each step's Logic in order. One dialogue shows at a time; IsShowing tells whether one does,
/// and setting IsSkipped makes the rest of it run in its skipped form.
/// </summary>
public class Dialogue : ILevelExtension {

    protected static Dialogue current;

    /// <summary>True while a dialogue shows.</summary>
    public static bool IsShowing {
        get { return current; }
    }

    /// <summary>Set to skip the dialogue that shows; cleared when a dialogue starts or ends.</summary>
    public static bool IsSkipped = false;

    /// <summary>A program start (PlayerLoop.Reset): no dialogue shows.</summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    static void ResetStatics() {
        current = null;
        IsSkipped = false;
    }

    public LevelExtensionInfo info;

    protected List<ActionInfo> actions = new List<ActionInfo>();

    /// <summary>Reads the steps from the extension's XML.</summary>
    public virtual void Setup(LevelExtensionInfo info) {
        this.info = info;
        foreach (XElement element in info.xml.Elements()) {
            ActionInfo action = Yurowm.GameCore.Utils.Create<ActionInfo>(element.Name.LocalName);
            action.dialogue = this;
            action.Deserialize(element);
            actions.Add(action);
        }
        foreach (ActionInfo action in actions)
            action.OnDialogueCreated();
    }

    /// <summary>A level's dialogue shows until the level statistic says it was played.</summary>
    public virtual bool IsShowable() {
        if (SessionInfo.current == null)
            return false;
        User.LevelStatistic statistic = CurrentUser.main.GetLevelStatistic(SessionInfo.current.level);
        return statistic == null || !statistic.levelDialogIsPlayed;
    }

    /// <summary>Runs the steps in order (a level's once its session plays), then removes the dialogue.</summary>
    public virtual IEnumerator Showing() {
        current = this;
        IsSkipped = false;
        foreach (ActionInfo action in actions)
            action.OnDialogueStart();
        // A level's steps start once its session plays (its field page shows).
        SessionInfo session = SessionInfo.current;
        while (session != null && !session.isPlaying && !session.IsFinished)
            yield return null;
        foreach (ActionInfo action in actions) {
            OnStep(action);
            yield return action.Logic();
        }
        foreach (ActionInfo action in actions)
            action.OnDialogueComplete();
        if (current == this)
            current = null;
        IsSkipped = false;
        Destroy(gameObject);
    }

    /// <summary>Called before each step runs.</summary>
    protected virtual void OnStep(ActionInfo action) {
    }

    /// <summary>True while this dialogue's steps are skipped.</summary>
    public virtual bool IsSkipping() {
        return IsSkipped;
    }

    protected void OnDestroy() {
        if (current == this)
            current = null;
    }
}
