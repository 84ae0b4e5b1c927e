// Stand-in for the match-three kit's IngredientsGoal: bring a number of ingredients to their holders.
using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// Bring ingredients to holders. Design/save element:
/// &lt;goal type="IngredientsGoal" count="3" [counter="TargetCounterPrefab"]/&gt;.
/// </summary>
public class IngredientsGoal : ILevelGoal {
    public const string targetCount_parameter = "count";

    /// <summary>Prefab of the counter that shows this goal.</summary>
    public TargetCounter counter;
    /// <summary>Ingredients still to bring.</summary>
    public int count;

    public override bool IsComplete() {
        return count <= 0;
    }

    /// <summary>Counts an ingredient collected by a holder compatible with this goal.</summary>
    public override bool CheckTargets(ISlotContent content) {
        if (count <= 0 || !(content is IngredientChip) || !content.slot) return false;
        if (!content.slot.CheckModifier(m => m is IngredientHolder && ((IngredientHolder)m).IsCompatibleWithGoal(this))) return false;
        count--;
        return true;
    }

    /// <summary>100 for a slot (or move target) holding an ingredient, else 0.</summary>
    public override int GetAssess(Slot slot, Slot movingTo = null) {
        if (movingTo != null) slot = movingTo;
        return slot && slot.chip is IngredientChip && count > 0 ? 100 : 0;
    }

    /// <summary>A copy of counter, showing the design's count, the goal's count, or complete.</summary>
    public override List<TargetCounter> GetPreviewCounters(ILevelGoal goal, LevelDesign design, LevelGoalInfo info, PreviewType type) {
        List<TargetCounter> counters = new List<TargetCounter>();
        TargetCounter preview = Content.GetItem<TargetCounter>(info["counter"].text);
        if (!preview) return counters;
        preview.SetGoal(goal);
        if (type == PreviewType.Complete) preview.Complete();
        else if (type == PreviewType.Target || !(goal is IngredientsGoal)) preview.ShowValue(info[targetCount_parameter].Int.ToString());
        else ((IngredientsGoal)goal).ShowValue(preview);
        counters.Add(preview);
        return counters;
    }

    /// <summary>Shows the ingredients still to bring on the counter.</summary>
    public void ShowValue(TargetCounter counter) {
        counter.ShowValue(count.ToString());
    }

    public override void SetInfo(LevelGoalInfo info, SessionInfo session) {
        count = info[targetCount_parameter].Int;
        counter = Content.GetPrefab<TargetCounter>(info["counter"].text);
    }

    public override void Serialize(XElement xml) {
        xml.Add(new XAttribute(targetCount_parameter, count));
        if (counter) xml.Add(new XAttribute("counter", counter.name));
    }

    public override void Deserialize(XElement xml, LevelGoalInfo info) {
        info[targetCount_parameter].Int = int.Parse(xml.Attribute(targetCount_parameter).Value);
        info["counter"].text = (string)xml.Attribute("counter");
    }
}
