/*
 * Slot modifier that marks cells an ingredient can travel along. All instances share one static
 * SlotRenderer for drawing the path. The renderer is emitted once under the field's scene folder,
 * seeded from the design slots that carry a modifier with this one's name. After each setup it is
 * rebuilt from the live path modifiers once the animator stops. DistanceToHolder starts at a
 * sentinel and is filled in by MultiIconIngredientHolder.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Yurowm.GameCore;
using UnityEngine;
using System.Xml.Linq;
using Union;

[SlotTagRenderer('P', System.ConsoleColor.Black, System.ConsoleColor.Cyan)]
public class IngredientPath : ISlotModifier, INeedToBeSetup {
    /// <summary>
    /// Sentinel for a path that no holder has reached yet. Holders always overwrite it.
    /// </summary>
    public const int DistanceToHolderNotInitialized = 10000;
    public static SlotRenderer renderer = null;
    [ContentSelector]
    public SlotRenderer slotRenderer;
    /// <summary>
    /// Serialize and Deserialize write nothing, so this distance exists only at runtime and is
    /// recomputed on every setup.
    /// </summary>
    [System.NonSerialized, HideInInspector] 
    public int DistanceToHolder = DistanceToHolderNotInitialized;

    public static bool IsTagVisible(SlotSettings slot) {
        return slot.content.Contains(x => x.name == "IngredientPath");
    }

    public override void Serialize(XElement xContent) { }

    public override void Deserialize(XElement xContent, SlotContent slotContent) { }

    void EmitRenderer() {
        // The static field is shared, so only the first path to set up emits the renderer. Unity's
        // bool check also treats a destroyed renderer as missing.
        if (!renderer) {
            renderer = Content.Emit(slotRenderer);

            renderer.transform.SetParent(MonoBehaviourAssistant<FieldAssistant>.main.sceneFolder);
            renderer.transform.Reset();

            renderer.Rebuild(
                SessionInfo.current.design.slots
                .Where(x => x.GetModifier(name) != null)
                .Select(x => x.position)
                .ToList()
            );
        }
    }

    void Rebuild() {
        EmitRenderer();

        // Rebuild then replaces that outline with the positions of live, not-destroying path slots.
        renderer.Rebuild(
            ILiveContent.GetAll<IngredientPath>()
            .Where(x => x != null && !x.destroying)
            .Select(x => x.slot.position)
            .ToList()
        );
    }

    public void OnSetupByContentInfo(Slot slot, SlotContent info) {
        EmitRenderer();
    }

    public void OnSetup(Slot slot) {
        StartCoroutine(Creating());
    }

    /// <summary>
    /// Rebuilding is held back while the animator is still playing.
    /// </summary>
    IEnumerator Creating() {
        while (animator.IsPlaying())
            yield return null;

        Rebuild();
    }
}
