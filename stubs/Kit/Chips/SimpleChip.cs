// Stand-in for the match-three kit's SimpleChip: an ordinary coloured chip.
using System.Xml.Linq;
using Yurowm.GameCore;

/// <summary>An ordinary chip of one colour (the prefab's, or the design's color attribute).</summary>
public class SimpleChip : IChip, IColored, INeedToBeSetup {
    [UnityEngine.SerializeField]
    ItemColor _color;

    public ItemColor color {
        get { return _color; }
        set { _color = value; }
    }

    /// <summary>A colour given in the design repaints the chip.</summary>
    public virtual void OnSetupByContentInfo(Slot slot, SlotContent info) {
        if (info.Has("color")) this.Repaint(info["color"].ItemColor);
    }

    /// <summary>A new chip keeps the colour it was made with.</summary>
    public virtual void OnSetup(Slot slot) {
    }

    public override void Serialize(XElement xContent) {
        xContent.Add(new XAttribute("color", color));
    }

    /// <summary>Reads an optional color attribute (a name such as Red, or a number).</summary>
    public override void Deserialize(XElement xContent, SlotContent slotContent) {
        XAttribute c = xContent.Attribute("color");
        if (c != null) slotContent["color"].ItemColor = (ItemColor)System.Enum.Parse(typeof(ItemColor), c.Value);
    }
}
