// Stand-in for the match-three kit's FieldAssistant: builds the field and moves its chips.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

/// <summary>
/// Builds the field of a session (slots, contents, random chips), makes chips fall and new ones
/// enter at the top, and shuffles. Slots are children of sceneFolder, slot_offset apart.
/// </summary>
public class FieldAssistant : MonoBehaviourAssistant<FieldAssistant> {
    /// <summary>Parent of everything on the field (made when missing).</summary>
    public Transform sceneFolder;

    /// <summary>Chip speed while moving to its slot, in slots per second.</summary>
    const float chipSpeed = 10f;

    IChipPhysic physic;
    SessionInfo session;
    Dictionary<int2, SlotSettings> settings = new Dictionary<int2, SlotSettings>();

    /// <summary>Puts a new copy of prefab into the slot at position (replacing its chip) and sets it up.</summary>
    public void Add(IChip prefab, int2 position) {
        Slot slot = Slot.all.Get(position);
        if (!slot || !prefab) return;
        if (slot.chip) slot.chip.Hide();
        IChip chip = Content.Emit(prefab);
        slot.Place(chip);
        chip.transform.localPosition = Vector3.zero;
        if (chip is INeedToBeSetup) ((INeedToBeSetup)chip).OnSetup(slot);
    }

    /// <summary>Makes the field of the session: the rule's OnFieldIsPrepared, slots and neighbours, the design's (or saved) contents, random chips in empty slots (not in ingredient holders), OnFieldIsCreated.</summary>
    internal void CreateField(SessionInfo session) {
        this.session = session;
        LevelDesign design = session.design;
        physic = IChipPhysic.Create(design.physic);
        settings = design.slots.ToDictionary(s => s.position);
        session.rule.OnFieldIsPrepared();

        float offset = Project.main.slot_offset;
        foreach (SlotSettings s in design.slots) {
            Slot slot = new GameObject("Slot " + s.position).AddComponent<Slot>();
            slot.position = s.position;
            slot.transform.SetParent(sceneFolder, false);
            slot.transform.localPosition = new Vector3((s.position.x - (design.width - 1) / 2f) * offset, (s.position.y - (design.height - 1) / 2f) * offset, 0);
            Slot.all[s.position] = slot;
            Slot.allActive[s.position] = slot;
        }
        Side[] sides = (Side[])System.Enum.GetValues(typeof(Side));
        foreach (Slot slot in Slot.all.Values) {
            foreach (Side side in sides)
                slot.nearSlot[side] = Slot.all.Get(slot.position + Step(side));
            foreach (Side side in new[] { Side.BOTTOM, Side.BOTTOMLEFT, Side.BOTTOMRIGHT })
                if (slot[side]) slot.falling[side] = slot[side];
            slot.generator = design.refill && !slot[Side.TOP];
        }

        List<KeyValuePair<INeedToBeSetup, SlotContent>> byInfo = new List<KeyValuePair<INeedToBeSetup, SlotContent>>();
        foreach (SlotSettings s in session.savedSlots ?? design.slots) {
            Slot slot = Slot.all.Get(s.position);
            if (!slot) continue;
            foreach (SlotContent info in s.content) {
                ISlotContent content = Content.Emit(Content.GetPrefab<ISlotContent>(info.name));
                slot.Place(content);
                content.transform.localPosition = Vector3.zero;
                if (content is INeedToBeSetup)
                    byInfo.Add(new KeyValuePair<INeedToBeSetup, SlotContent>((INeedToBeSetup)content, info));
            }
        }

        foreach (KeyValuePair<INeedToBeSetup, SlotContent> pair in byInfo)
            pair.Key.OnSetupByContentInfo(((ISlotContent)pair.Key).slot, pair.Value);

        List<IChip> created = new List<IChip>();
        foreach (LevelRule.GenerationType type in new[] { LevelRule.GenerationType.EvenSlots, LevelRule.GenerationType.OddSlots })
            foreach (Slot slot in Slot.all.Values.OrderBy(s => s.position.y).ThenBy(s => s.position.x)) {
                bool even = (slot.position.x + slot.position.y) % 2 == 0;
                if (even != (type == LevelRule.GenerationType.EvenSlots) || slot.chip || (slot.block && !slot.block.CanItContainChip())
                    || slot.CheckModifier(m => m is IngredientHolder))
                    continue;
                created.Add(NewChip(slot, type, false));
            }

        foreach (IChip chip in created)
            if (chip is INeedToBeSetup) ((INeedToBeSetup)chip).OnSetup(chip.slot);

        if (GameCamera.main) GameCamera.main.OnScreenResize();
        session.rule.OnFieldIsCreated();
    }

    /// <summary>Makes sceneFolder (a child) when it is missing.</summary>
    internal void MakeFolder() {
        if (sceneFolder) return;
        sceneFolder = new GameObject("Field").transform;
        sceneFolder.SetParent(transform, false);
    }

    /// <summary>Kills every content of the field and the session's rule, and removes everything under sceneFolder.</summary>
    internal void ClearField() {
        foreach (Slot slot in Slot.all.Values) {
            if (!slot) continue;
            foreach (ISlotContent content in slot.Content().ToList())
                content.Kill();
        }
        if (SessionInfo.current != null && SessionInfo.current.rule) SessionInfo.current.rule.Kill();
        if (sceneFolder) sceneFolder.DestroyChilds();
        Slot.all.Clear();
        Slot.allActive.Clear();
        Slot.interactive = null;
        session = null;
    }

    static int2 Step(Side side) {
        switch (side) {
            case Side.LEFT: return new int2(-1, 0);
            case Side.RIGHT: return new int2(1, 0);
            case Side.TOP: return new int2(0, 1);
            case Side.BOTTOM: return new int2(0, -1);
            case Side.TOPLEFT: return new int2(-1, 1);
            case Side.TOPRIGHT: return new int2(1, 1);
            case Side.BOTTOMRIGHT: return new int2(1, -1);
            default: return new int2(-1, -1);
        }
    }

    /// <summary>
    /// A new chip for the slot: a default slot content that asks for it, else a simple chip of a
    /// colour the rule's ColorGeneration allows. setup: call OnSetup now.
    /// </summary>
    IChip NewChip(Slot slot, LevelRule.GenerationType type, bool setup) {
        IChip prefab = null;
        SlotSettings s = settings.Get(slot.position) ?? new SlotSettings(slot.position);
        foreach (IChip p in Content.GetPrefabs<IChip>())
            if (p is IDefaultSlotContent && ((IDefaultSlotContent)p).CanBeSetInNewSlot(session.design, s)) {
                prefab = p;
                break;
            }
        if (!prefab) {
            ItemColor[] colors = session.colorMask.Values.ToArray();
            Dictionary<Side, ItemColor> nears = new Dictionary<Side, ItemColor>();
            foreach (Side side in Utils.straightSides) {
                Slot near = slot[side];
                if (near && near.chip && near.chip.colored != null) nears[side] = near.chip.colored.color;
            }
            ItemColor[] allowed = session.rule.ColorGeneration(colors, nears, type);
            ItemColor color = allowed != null && allowed.Length > 0 ? allowed.GetRandom() : colors.GetRandom();
            prefab = Content.GetPrefabs<SimpleChip>().FirstOrDefault(c => c.color == color);
            if (!prefab) throw new System.InvalidOperationException("No SimpleChip prefab of colour " + color + " in Content");
        }
        IChip chip = Content.Emit(prefab);
        slot.Place(chip);
        chip.transform.localPosition = Vector3.zero;
        if (setup && chip is INeedToBeSetup) ((INeedToBeSetup)chip).OnSetup(slot);
        return chip;
    }

    /// <summary>The slot whose square contains the world point, or null.</summary>
    internal Slot SlotAt(Vector2 point) {
        float half = Project.main.slot_offset / 2;
        foreach (Slot slot in Slot.allActive.Values) {
            Vector3 p = slot.transform.position;
            if (Mathf.Abs(point.x - p.x) <= half && Mathf.Abs(point.y - p.y) <= half) return slot;
        }
        return null;
    }

    /// <summary>Some chip would fall now, a top slot waits for a new chip or a holder has an ingredient to collect.</summary>
    internal bool NeedsGravity() {
        foreach (Slot slot in Slot.allActive.Values) {
            if (slot.generator && IChipPhysic.IsAvailableForFalling(slot)) return true;
            if (slot.chip && !slot.chip.destroying && slot.gravity && physic.GetFallingSlot(slot)) return true;
            if (IngredientHolder.IsReady(slot)) return true;
        }
        return false;
    }

    /// <summary>
    /// Chips fall one slot per step (the level's physic) and new chips enter at the empty top
    /// slots, until nothing moves; waits for contents being destroyed first, and the holders collect
    /// their ingredients before each step.
    /// </summary>
    internal IEnumerator Gravity() {
        for (int step = 0; step < 1000; step++) {
            while (ILiveContent.GetAll<ISlotContent>(c => c.destroying).Count > 0)
                yield return 0;
            if (IngredientHolder.CollectAll()) continue;
            bool moved = false;
            foreach (Slot slot in Slot.allActive.Values.OrderBy(s => s.position.y).ThenBy(s => s.position.x).ToList()) {
                IChip chip = slot.chip;
                if (!chip || chip.destroying || !slot.gravity) continue;
                Slot target = physic.GetFallingSlot(slot);
                if (!target) continue;
                slot.chip = null;
                target.Place(chip);
                moved = true;
            }
            foreach (Slot slot in Slot.allActive.Values.Where(s => s.generator).ToList()) {
                if (!IChipPhysic.IsAvailableForFalling(slot)) continue;
                IChip chip = NewChip(slot, LevelRule.GenerationType.AllUnkonwn, true);
                chip.transform.localPosition = new Vector3(0, Project.main.slot_offset, 0);
                moved = true;
            }
            if (!moved) break;
            yield return Settle();
        }
        yield return Settle();
    }

    /// <summary>Moves every chip to its slot (falling is set while it moves).</summary>
    internal IEnumerator Settle() {
        while (true) {
            bool moving = false;
            float distance = chipSpeed * Project.main.slot_offset * Time.deltaTime * SessionAssistant.main.timeScale;
            foreach (Slot slot in Slot.all.Values) {
                IChip chip = slot.chip;
                if (!chip) continue;
                Vector3 local = chip.transform.localPosition;
                chip.falling = local != Vector3.zero;
                if (!chip.falling) continue;
                chip.transform.localPosition = Vector3.MoveTowards(local, Vector3.zero, distance);
                moving = true;
            }
            if (!moving) yield break;
            yield return 0;
        }
    }

    /// <summary>Moves the shuffleable chips (simple chips and IShuffled ones) between their slots until a move exists and nothing matches.</summary>
    internal IEnumerator Shuffle() {
        List<Slot> slots = Slot.allActive.Values
            .Where(s => s.chip && s.GetCurrentContent() == s.chip && (s.chip is SimpleChip || s.chip is IShuffled))
            .ToList();
        List<IChip> chips = slots.Select(s => s.chip).ToList();
        for (int attempt = 0; attempt < 100; attempt++) {
            for (int i = chips.Count - 1; i > 0; i--) {
                int j = URandom.main.Range(0, i);
                IChip t = chips[i];
                chips[i] = chips[j];
                chips[j] = t;
            }
            for (int i = 0; i < slots.Count; i++)
                slots[i].Place(chips[i]);
            if (session.rule.IsThereAnyMoves() && !session.rule.IsThereAnySolutions()) break;
        }
        yield return Settle();
        session.rule.OnFieldIsShuffled();
    }
}
