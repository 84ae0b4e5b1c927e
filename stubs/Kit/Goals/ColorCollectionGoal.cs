// Stand-in for the match-three kit's ColorCollectionGoal: collect a number of chips of given colours.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Yurowm.GameCore;

/// <summary>Collect chips by colour. Design/save element: &lt;goal type="ColorCollectionGoal" Red="10" Blue="5" [counter="TargetCounterPrefab"]/&gt;.</summary>
public class ColorCollectionGoal : ILevelGoal {
    /// <summary>Chips still to collect, per colour.</summary>
    public Dictionary<ItemColor, int> colorTarget = new Dictionary<ItemColor, int>();

    public override bool IsComplete() {
        return colorTarget.Values.All(x => x <= 0);
    }

    public override bool CheckTargets(ISlotContent content) {
        if (!(content is IChip) || content.colored == null) return false;
        ItemColor color = content.colored.color;
        int left;
        if (!colorTarget.TryGetValue(color, out left) || left <= 0) return false;
        colorTarget[color] = left - 1;
        return true;
    }

    public override int GetAssess(Slot slot, Slot movingTo = null) {
        if (movingTo != null) slot = movingTo;
        if (!slot || !slot.chip || slot.chip.colored == null) return 0;
        int left;
        return colorTarget.TryGetValue(slot.chip.colored.color, out left) && left > 0 ? 100 : 0;
    }

    /// <summary>One copy of the counter prefab the design names (else the first TargetCounterColor prefab) per colour, showing the design's target, the goal's count, or complete.</summary>
    public override List<TargetCounter> GetPreviewCounters(ILevelGoal goal, LevelDesign design, LevelGoalInfo info, PreviewType type) {
        List<TargetCounter> counters = new List<TargetCounter>();
        ColorCollectionGoal running = goal as ColorCollectionGoal;
        string name = info.parameters.ContainsKey("counter") ? info["counter"].text : null;
        foreach (KeyValuePair<string, KitParameter> p in info.parameters.Where(x => x.Key != "counter")) {
            TargetCounterColor counter = name != null ? Content.GetItem<TargetCounterColor>(name) : Content.Emit<TargetCounterColor>();
            if (!counter) break;
            ItemColor color = (ItemColor)System.Enum.Parse(typeof(ItemColor), p.Key);
            counter.color = color;
            counter.SetGoal(goal);
            if (type == PreviewType.Complete) counter.Complete();
            else if (type == PreviewType.Target) counter.ShowValue(p.Value.Int.ToString());
            else counter.ShowValue(running != null ? running.colorTarget.Get(color).ToString() : p.Value.Int.ToString());
            counters.Add(counter);
        }
        return counters;
    }

    public override void SetInfo(LevelGoalInfo info, SessionInfo session) {
        colorTarget.Clear();
        foreach (KeyValuePair<string, KitParameter> p in info.parameters.Where(x => x.Key != "counter"))
            colorTarget[(ItemColor)System.Enum.Parse(typeof(ItemColor), p.Key)] = p.Value.Int;
    }

    public override void Serialize(XElement xml) {
        foreach (KeyValuePair<ItemColor, int> target in colorTarget)
            xml.Add(new XAttribute(target.Key.ToString(), target.Value));
        if (info != null && info.parameters.ContainsKey("counter")) xml.Add(new XAttribute("counter", info["counter"].text));
    }

    public override void Deserialize(XElement xml, LevelGoalInfo info) {
        foreach (XAttribute a in xml.Attributes()) {
            ItemColor color;
            if (a.Name.LocalName == "counter") info["counter"].text = a.Value;
            if (System.Enum.TryParse(a.Name.LocalName, out color))
                info[color.ToString()].Int = int.Parse(a.Value);
        }
    }
}
