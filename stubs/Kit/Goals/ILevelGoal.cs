// Stand-in for the match-three kit's ILevelGoal: base of a level's goals.
using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// A goal of a running session. The design's goal element is read by Deserialize into a
/// LevelGoalInfo; SetInfo gives a new goal its targets; Serialize writes the current state.
/// </summary>
public abstract class ILevelGoal {
    /// <summary>The design info the goal was made from.</summary>
    public LevelGoalInfo info;

    public abstract bool IsComplete();

    /// <summary>How much touching the slot (or moving it to movingTo) helps this goal, 0..100.</summary>
    public abstract int GetAssess(Slot slot, Slot movingTo = null);

    /// <summary>Counts a content that is about to be destroyed; true when it was a target.</summary>
    public virtual bool CheckTargets(ISlotContent content) {
        return false;
    }

    /// <summary>Counters that show this goal outside the field (level preview, end pages).</summary>
    public abstract List<TargetCounter> GetPreviewCounters(ILevelGoal goal, LevelDesign design, LevelGoalInfo info, PreviewType type);

    public virtual void SetInfo(LevelGoalInfo info, SessionInfo session) {
    }

    public virtual void Serialize(XElement xml) {
    }

    public virtual void Deserialize(XElement xml, LevelGoalInfo info) {
    }
}
