// Stand-in for the match-three kit's IngredientsGoal: bring a number of ingredients to their holders.
using System.Xml.Linq;

/// <summary>
/// Bring ingredients to holders (the game's goal says how to value moves and what its counters
/// show). Design/save element: &lt;goal type="..." count="3" [counter="TargetCounterPrefab"]/&gt;.
/// </summary>
public abstract class IngredientsGoal : ILevelGoal {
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
