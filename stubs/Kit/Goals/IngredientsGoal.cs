// Stand-in for the match-three kit's IngredientsGoal: bring a number of ingredients to their holders.
using System.Xml.Linq;

/// <summary>
/// Bring ingredients to holders. Design/save element: &lt;goal type="IngredientsGoal" count="3"/&gt;.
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

    public override int GetAssess(Slot slot, Slot movingTo = null) {
        throw new System.NotImplementedException();
    }

    /// <summary>Shows the ingredients still to bring on the counter.</summary>
    public void ShowValue(TargetCounter counter) {
        counter.ShowValue(count.ToString());
    }

    public override void SetInfo(LevelGoalInfo info, SessionInfo session) {
        count = info[targetCount_parameter].Int;
    }

    public override void Serialize(XElement xml) {
        xml.Add(new XAttribute(targetCount_parameter, count));
    }

    public override void Deserialize(XElement xml, LevelGoalInfo info) {
        info[targetCount_parameter].Int = int.Parse(xml.Attribute(targetCount_parameter).Value);
    }
}
