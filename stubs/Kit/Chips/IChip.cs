// Stand-in for the match-three kit's IChip: base of the chips (the movable contents of a slot).
using UnityEngine;

/// <summary>A chip: one per slot; it falls (falling is set while it moves to its slot).</summary>
public abstract class IChip : ISlotContent {
    public bool falling;

    /// <summary>Pushes the chips within radius away from center, more the closer they are; they settle back into their slots.</summary>
    public static void Explode(Vector3 center, float radius, float force) {
        if (radius <= 0) return;
        foreach (IChip chip in GetAll<IChip>(x => x.slot && !x.destroying)) {
            Vector3 offset = chip.transform.position - center;
            offset.z = 0;
            float distance = offset.magnitude;
            if (distance <= 0 || distance >= radius) continue;
            chip.transform.position += offset / distance * (force * 0.001f * (1 - distance / radius));
        }
    }
}
