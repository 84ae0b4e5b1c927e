// Stand-in for the match-three kit's ColoredNodeBomb: a bomb that blasts every chip of its colour.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Yurowm.GameCore;

/// <summary>A coloured bomb: when destroyed it hits every chip of its colour.</summary>
public class ColoredNodeBomb : IChip, IColored, IBomb, IDestroyable, INeedToBeSetup {
    [UnityEngine.SerializeField]
    ItemColor _color;
    /// <summary>Effect prefab launched at each slot the blast hits (none: no effect).</summary>
    public IEffect blastEffect;

    public ItemColor color {
        get { return _color; }
        set { _color = value; }
    }

    /// <summary>Points for the bomb itself.</summary>
    public int destroyReward {
        get { return 10; }
    }

    public virtual void OnSetupByContentInfo(Slot slot, SlotContent info) {
        if (info.Has("color")) this.Repaint(info["color"].ItemColor);
    }

    /// <summary>A new bomb takes a random colour of the level.</summary>
    public virtual void OnSetup(Slot slot) {
        if (SessionInfo.current != null && SessionInfo.current.colorMask.Count > 0)
            this.Repaint(SessionInfo.current.colorMask.Values.GetRandom());
    }

    public void Explode() {
        slot.HitAndScore(new HitContext(new List<Slot> { slot }, HitReason.BombExplosion));
    }

    /// <summary>Its own slot and the slots of every chip of its colour.</summary>
    public List<int2> GetExplodingSlots() {
        List<int2> result = new List<int2> { slot.position };
        foreach (Slot s in Slot.allActive.Values)
            if (s != slot && s.chip && s.chip.colored != null && s.chip.colored.color == color)
                result.Add(s.position);
        return result;
    }

    public IEnumerator Destroying() {
        if (sound) sound.Play("Destroying");
        List<Slot> group = GetExplodingSlots().Select(p => Slot.allActive[p]).ToList();
        HitContext hit = new HitContext(group, HitReason.BombExplosion);
        foreach (Slot s in group) {
            if (s == slot) continue;
            s.HitAndScore(hit);
            if (!blastEffect) continue;
            IEffect effect = Content.Emit(blastEffect);
            effect.transform.SetParent(FieldAssistant.main.sceneFolder, false);
            effect.transform.position = s.transform.position;
            effect.Launch();
        }
        if (animator) yield return animator.PlayAndWait("Destroying");
    }

    public override void Serialize(XElement xContent) {
        xContent.Add(new XAttribute("color", color));
    }

    public override void Deserialize(XElement xContent, SlotContent slotContent) {
        XAttribute c = xContent.Attribute("color");
        if (c != null) slotContent["color"].ItemColor = (ItemColor)System.Enum.Parse(typeof(ItemColor), c.Value);
    }
}
