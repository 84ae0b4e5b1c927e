// Stand-in for the match-three kit's CollectionGoal: destroy a number of contents of one kind.
using System.Xml.Linq;

/// <summary>
/// Destroy contents like the target prefab. Design/save element:
/// &lt;goal type="CollectionGoal" target="PrefabName" count="10"/&gt;.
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

    public override void SetInfo(LevelGoalInfo info, SessionInfo session) {
        target = Content.GetPrefab<ISlotContent>(info["target"].text);
        count = info["count"].Int;
    }

    public override void Serialize(XElement xml) {
        if (target) xml.Add(new XAttribute("target", target.name));
        xml.Add(new XAttribute("count", count));
    }

    public override void Deserialize(XElement xml, LevelGoalInfo info) {
        info["target"].text = xml.Attribute("target").Value;
        info["count"].Int = int.Parse(xml.Attribute("count").Value);
    }
}
