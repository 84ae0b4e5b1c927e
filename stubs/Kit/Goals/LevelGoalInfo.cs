// Stand-in for the match-three kit's LevelGoalInfo: a goal of a level design (its type and parameters).
using System.Collections.Generic;

/// <summary>A design goal: the goal class name and its parameters (made on first use).</summary>
public class LevelGoalInfo {
    /// <summary>Name of the ILevelGoal class.</summary>
    public string type;
    internal Dictionary<string, KitParameter> parameters = new Dictionary<string, KitParameter>();

    public LevelGoalInfo(string type) {
        this.type = type;
    }

    public KitParameter this[string key] {
        get { return KitParameter.Get(parameters, key); }
    }

    /// <summary>A new goal of this type with this info, for the session.</summary>
    internal ILevelGoal StartGoal(SessionInfo session) {
        ILevelGoal goal = CreateGoal();
        goal.info = this;
        goal.SetInfo(this, session);
        return goal;
    }

    /// <summary>A new goal of this type (not yet given its info).</summary>
    internal ILevelGoal CreateGoal() {
        return Yurowm.GameCore.Utils.Create<ILevelGoal>(type);
    }
}
