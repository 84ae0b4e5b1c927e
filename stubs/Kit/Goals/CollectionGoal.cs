// Stand-in for the match-three kit's CollectionGoal: destroy a number of contents of one kind.
using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// Destroy contents like the target prefab. Design/save element:
/// &lt;goal type="CollectionGoal" target="PrefabName" count="10" [counter="TargetCounterPrefab"]/&gt;.
/// </summary>
public class CollectionGoal : ILevelGoal {
    /// <summary>The prefab whose kind is collected.</summary>
    public ISlotContent target;
    /// <summary>Contents still to destroy.</summary>
    public int count;

    public override bool IsComplete() {
        return count <= 0;
    }

    public override bool CheckTargets(ISlotContent content) {
        if (count <= 0 || !target || content.GetType() != target.GetType()) return false;
        count--;
        return true;
    }

    public override int GetAssess(Slot slot, Slot movingTo = null) {
        if (movingTo != null) slot = movingTo;
        if (!slot || !target || count <= 0) return 0;
        foreach (ISlotContent c in slot.Content())
            if (c.GetType() == target.GetType()) return 100;
        return 0;
    }

    /// <summary>A copy of the counter prefab the design names, showing the design's count, the goal's count, or complete.</summary>
    public override List<TargetCounter> GetPreviewCounters(ILevelGoal goal, LevelDesign design, LevelGoalInfo info, PreviewType type) {
        List<TargetCounter> counters = new List<TargetCounter>();
        TargetCounter counter = Content.GetItem<TargetCounter>(info["counter"].text);
        if (!counter) return counters;
        counter.SetGoal(goal);
        if (type == PreviewType.Complete) counter.Complete();
        else if (type == PreviewType.Target || !(goal is CollectionGoal)) counter.ShowValue(info["count"].Int.ToString());
        else counter.ShowValue(((CollectionGoal)goal).count.ToString());
        counters.Add(counter);
        return counters;
    }

    public override void SetInfo(LevelGoalInfo info, SessionInfo session) {
        target = Content.GetPrefab<ISlotContent>(info["target"].text);
        count = info["count"].Int;
    }

    public override void Serialize(XElement xml) {
        if (target) xml.Add(new XAttribute("target", target.name));
        xml.Add(new XAttribute("count", count));
        if (info != null && info["counter"].text != null) xml.Add(new XAttribute("counter", info["counter"].text));
    }

    public override void Deserialize(XElement xml, LevelGoalInfo info) {
        info["target"].text = xml.Attribute("target").Value;
        info["count"].Int = int.Parse(xml.Attribute("count").Value);
        info["counter"].text = (string)xml.Attribute("counter");
    }
}
