// Stand-in for the match-three kit's SessionInfo: the state of the level being played.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// The running level: rule, goals, score, moves. The kit saves it (UserUtils' lastSession keys)
/// whenever play is back in Wait; Load reads it back.
/// </summary>
public class SessionInfo {
    public static SessionInfo current;

    /// <summary>A program start (PlayerLoop.Reset): no session runs.</summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    static void ResetStatics() {
        current = null;
    }

    public LevelRule rule;
    public LevelDesign design;
    public bool isPlaying;
    public int score;
    /// <summary>Set at the end: the level was won.</summary>
    public bool isWin;
    public SessionSettings settings = new SessionSettings();
    /// <summary>The level's colours (game colour to chip colour; the kit maps each to itself).</summary>
    public Dictionary<ItemColor, ItemColor> colorMask = new Dictionary<ItemColor, ItemColor>();
    public List<IBooster> mBoostersInTheGame = new List<IBooster>();

    internal List<ILevelGoal> goals;
    internal int movesCount;
    internal int movesAdded;
    /// <summary>The field of a saved session (null: the design's).</summary>
    internal List<SlotSettings> savedSlots;

    internal SessionInfo(LevelDesign design) {
        this.design = design;
        foreach (ItemColor color in ItemColorUtils.realColors.Take(design.colors))
            colorMask[color] = color;
        foreach (ItemID id in design.boosters)
            mBoostersInTheGame.Add(new Booster { itemID = id });
    }

    public int level {
        get { return design.number; }
    }

    public bool IsFinished { get; internal set; }

    public IEnumerable<ILevelGoal> GetGoals() {
        return goals ?? Enumerable.Empty<ILevelGoal>();
    }

    public T GetGoal<T>() where T : ILevelGoal {
        return GetGoals().OfType<T>().FirstOrDefault();
    }

    /// <summary>Moves left.</summary>
    public int GetMovesCount() {
        return movesCount;
    }

    public int GetMovesCountAtStart() {
        return design.movesCountAtStart;
    }

    public int GetMovesCountAdded() {
        return movesAdded;
    }

    public void AddScorePoint(int points) {
        score += points;
    }

    /// <summary>Spends one move.</summary>
    internal void SpendMove() {
        movesCount--;
    }

    /// <summary>Lets each goal count a content about to be destroyed; a counted one gets a collection effect, and the goal panels shown show what is left.</summary>
    internal void CheckTargets(ISlotContent content) {
        bool counted = false;
        foreach (ILevelGoal goal in GetGoals().ToList())
            if (goal.CheckTargets(content)) {
                counted = true;
                CollectionEffect.Show(content, content.colored != null ? content.colored.color : ItemColor.Unknown);
            }
        if (counted)
            foreach (TargetPanelPreview panel in Object.FindObjectsOfType<TargetPanelPreview>(false))
                if (panel.type == PreviewType.Current) panel.EmitCounters();
    }

    /// <summary>Every goal is complete (a level without goals: the moves are spent and the first star score is made).</summary>
    internal bool AreGoalsComplete() {
        if (goals == null || goals.Count == 0) return movesCount <= 0 && score >= design.firstStarScore;
        return goals.All(g => g.IsComplete());
    }

    /// <summary>Writes level, score, moves, goals and field under UserUtils.sessionSaveKey, with its checksum.</summary>
    internal void Save() {
        XElement xml = new XElement("session",
            new XAttribute("level", level),
            new XAttribute("score", score),
            new XAttribute("moves", movesCount),
            new XAttribute("added", movesAdded));
        foreach (ILevelGoal goal in GetGoals()) {
            XElement xGoal = new XElement("goal", new XAttribute("type", goal.GetType().Name));
            goal.Serialize(xGoal);
            xml.Add(xGoal);
        }
        foreach (Slot slot in Slot.all.Values) {
            XElement xSlot = new XElement("slot", new XAttribute("pos", slot.position));
            foreach (ISlotContent content in slot.Content()) {
                if (content.destroying) continue;
                XElement xContent = new XElement("content", new XAttribute("name", content.prefabName));
                content.Serialize(xContent);
                xSlot.Add(xContent);
            }
            xml.Add(xSlot);
        }
        string data = xml.ToString();
        PlayerPrefs.SetString(UserUtils.sessionSaveKey, data);
        PlayerPrefs.SetString(UserUtils.sessionCheckSumKey, Yurowm.GameCore.Utils.CheckSum(data).ToString());
        PlayerPrefs.Save();
    }

    internal static void DeleteSaved() {
        PlayerPrefs.DeleteKey(UserUtils.sessionSaveKey);
        PlayerPrefs.DeleteKey(UserUtils.sessionCheckSumKey);
        PlayerPrefs.Save();
    }

    /// <summary>The saved session, or null (none, a checksum mismatch, or its level is gone).</summary>
    public static SessionInfo Load() {
        if (!PlayerPrefs.HasKey(UserUtils.sessionSaveKey)) return null;
        string data = PlayerPrefs.GetString(UserUtils.sessionSaveKey);
        if (PlayerPrefs.GetString(UserUtils.sessionCheckSumKey, "") != Yurowm.GameCore.Utils.CheckSum(data).ToString()) return null;
        XElement xml = XDocument.Parse(data).Root;
        LevelDesign design = LevelAssistant.main.GetDesign((int)xml.Attribute("level"));
        if (design == null) return null;
        SessionInfo session = new SessionInfo(design.Load());
        session.score = (int)xml.Attribute("score");
        session.movesCount = (int)xml.Attribute("moves");
        session.movesAdded = (int)xml.Attribute("added");
        session.goals = new List<ILevelGoal>();
        foreach (XElement xGoal in xml.Elements("goal")) {
            LevelGoalInfo info = new LevelGoalInfo(xGoal.Attribute("type").Value);
            info.CreateGoal().Deserialize(xGoal, info);
            session.goals.Add(info.StartGoal(session));
        }
        session.savedSlots = xml.Elements("slot").Select(x => LevelDesign.ReadSlot(x, design.number)).ToList();
        return session;
    }
}
