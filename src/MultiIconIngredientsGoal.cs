/*
 * Ingredients goal with an icon index. The index is stored under the icon attribute in the level
 * XML and in the goal info, and it chooses which icon counters and chips show. GetAssess gives the
 * AI a score for a slot from how close, in y, the ingredient moves in that slot's column are. When
 * a move target is given, half of the origin's score counts as a floor.
 */
using System.Xml.Linq;
using UnityEngine;
using Yurowm.GameCore;

public class MultiIconIngredientsGoal : IngredientsGoal {
    public const string iconIndex_parameter = "icon";
    public int iconIndex { get; private set; }

    public override System.Collections.Generic.List<TargetCounter> GetPreviewCounters(ILevelGoal goal, LevelDesign design, LevelGoalInfo info, PreviewType type) {
        // The counter prefab is looked up by the goal counter's name. Only a multi-icon counter
        // gets the icon from the info.
        var preview = Content.GetItem<TargetCounter>(counter.name);
        
        if(preview is TargetCounterMultiIconIngredient) {
            var c = (TargetCounterMultiIconIngredient)preview;
            c.LoadIcon(info[iconIndex_parameter].Int);
        }
        
        switch (type) {
            case PreviewType.Complete:
                preview.Complete();
                break;
            case PreviewType.Target:
                preview.ShowValue(info[targetCount_parameter].Int.ToString());
                break;
            // Current reads the live count from the passed goal rather than from this instance.
            case PreviewType.Current:
                (goal as IngredientsGoal).ShowValue(preview);
                break;
        }

        return new System.Collections.Generic.List<TargetCounter>(){preview};
    }

    public override void SetInfo(LevelGoalInfo info, SessionInfo session) {
        base.SetInfo(info, session);
        iconIndex = info[iconIndex_parameter].Int;
    }

    public override int GetAssess(Slot slot, Slot movingTo = null) {
        int value = 0;

        // Half the origin's score becomes the starting value, and it is kept only if nothing at
        // the target scores higher. For example, 80 at the origin gives 40, and a match two rows
        // away at the target gives 90, which replaces it.
        if (movingTo != null) {
            value += GetAssess(slot) / 2;
            slot = movingTo;
        }
        
        int2 position = new int2(slot.position);

        while (true) {
            if (position.y >= SessionInfo.current.design.fieldSize.y) break;

            // The scan starts at the slot itself. y is advanced before any skip, so each continue
            // still moves on and the loop ends at fieldSize.y.
            int2 current = new int2(position);
            
            position.y++;
            Slot next = Slot.all.Get(current);

            if (next == null) continue;
            if (next.chip == null || next.block != null) continue;
            
            IngredientPath nextPath = (IngredientPath)next.GetModifier(x => x is IngredientPath);

            if (nextPath == null)
                if (!next.CheckModifier(x => x is IngredientHolder)) continue;

            foreach (var side in Utils.straightSides) {
                Slot s = next[side];
                if (s == null) continue;

                // A holder counts when a neighbour holds an ingredient. A path counts when a
                // neighbour path at an equal or greater distance has an ingredient somewhere
                // further along that same side.
                if (nextPath == null) {
                    if (!(s.GetCurrentContent() is IngredientChip)) continue;
                } else {
                    IngredientPath p = (IngredientPath)s.GetModifier(x => x is IngredientPath);
                    if (p == null) continue;
                    if (nextPath.DistanceToHolder > p.DistanceToHolder) continue;

                    bool h = false;

                    while (true) {
                        if (s.GetCurrentContent() is IngredientChip) {
                            h = true;
                            break;
                        }
                        s = s[side];
                        if (s == null) break;
                    }

                    if (!h) continue;
                }

                // The score drops by 5 per row from the scored slot and never goes below 50. For
                // example, 2 rows gives 90 and 12 rows gives 40, raised to 50.
                int v = 100 - 5 * Mathf.Abs(slot.position.y - next.position.y);

                if (v < 50)
                    v = 50;

                if (v > value)
                    value = v;

            }

        }

        return value;
    }

    public override void Serialize(XElement xml) {
        base.Serialize(xml);
        xml.Add(new XAttribute(iconIndex_parameter, iconIndex));
    }

    public override void Deserialize(XElement xml, LevelGoalInfo info) {
        // The icon index is put into the info before the base goal reads its own attributes. A
        // missing icon attribute makes Attribute return null, so this read throws.
        info[iconIndex_parameter].Int = int.Parse(xml.Attribute(iconIndex_parameter).Value);
        base.Deserialize(xml, info);
    }
}
