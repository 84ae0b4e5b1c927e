// Stand-in for the match-three kit's CurrentUser: the running player's profile (progress, items, statistics).
using System;
using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// The player's profile: the next level to play, item counts and level statistics. main is read
/// through UserUtils on first use; Save writes it back.
/// </summary>
public class CurrentUser : User {
    static CurrentUser _main;

    /// <summary>A program start (PlayerLoop.Reset): the profile is read again.</summary>
    [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
    static void ResetStatics() {
        _main = null;
    }
    public static CurrentUser main {
        get {
            if (_main == null) _main = UserUtils.ReadProfileFromDevice();
            return _main;
        }
        /// <summary>Another profile becomes the running one (ProfilePage).</summary>
        internal set { _main = value; }
    }

    /// <summary>The next level to play: the first one not yet played (with no best score; 1 for a new profile).</summary>
    public int level {
        get {
            int level = 1;
            while (GetLevelStatistic(level) != null && GetLevelStatistic(level).bestScore > 0) level++;
            return level;
        }
    }
    /// <summary>Set while a level is played (item changes are not logged then).</summary>
    public bool isSkipCoinLog;

    Dictionary<ItemID, int> items = new Dictionary<ItemID, int>();
    Dictionary<int, LevelStatistic> statistics = new Dictionary<int, LevelStatistic>();

    public int this[ItemID id] {
        get {
            int count;
            return items.TryGetValue(id, out count) ? count : 0;
        }
        set { items[id] = value; }
    }

    /// <summary>Updates the level's statistic, made when missing.</summary>
    public void UpdateLevelStatistic(int level, Action<LevelStatistic> update) {
        LevelStatistic statistic;
        if (!statistics.TryGetValue(level, out statistic)) {
            statistic = new LevelStatistic();
            statistics[level] = statistic;
        }
        update(statistic);
    }

    /// <summary>The level's statistic, or null when it was never played.</summary>
    public LevelStatistic GetLevelStatistic(int level) {
        LevelStatistic statistic;
        return statistics.TryGetValue(level, out statistic) ? statistic : null;
    }

    /// <summary>Writes the profile through UserUtils.</summary>
    public void Save() {
        UserUtils.WriteProfileOnDevice(this);
    }

    public XElement Serialize() {
        XElement xml = new XElement("user");
        foreach (KeyValuePair<ItemID, int> item in items)
            xml.Add(new XElement("item", new XAttribute("id", item.Key), new XAttribute("count", item.Value)));
        foreach (KeyValuePair<int, LevelStatistic> s in statistics)
            xml.Add(new XElement("levelStatistic",
                new XAttribute("level", s.Key),
                new XAttribute("bestScore", s.Value.bestScore),
                new XAttribute("mapDialogIsPlayed", s.Value.mapDialogIsPlayed),
                new XAttribute("levelDialogIsPlayed", s.Value.levelDialogIsPlayed)));
        return xml;
    }

    public static CurrentUser Deserialize(XElement xml) {
        CurrentUser user = new CurrentUser();
        foreach (XElement item in xml.Elements("item"))
            user.items[(ItemID)Enum.Parse(typeof(ItemID), item.Attribute("id").Value)] = (int)item.Attribute("count");
        foreach (XElement s in xml.Elements("levelStatistic"))
            user.statistics[(int)s.Attribute("level")] = new LevelStatistic {
                bestScore = (int)s.Attribute("bestScore"),
                mapDialogIsPlayed = (bool)s.Attribute("mapDialogIsPlayed"),
                levelDialogIsPlayed = (bool)s.Attribute("levelDialogIsPlayed")
            };
        return user;
    }
}
