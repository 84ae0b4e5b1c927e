// Stands in for the match-three kit's SlotHighlight: marks the slots a tutorial step points at.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows over the centre of its slots with the "Show" clip and hides with "Hide". With autohide
/// it hides itself (and goes) once the interaction limit of the field changes.
/// </summary>
public class SlotHighlight : ILiveContent {

    public bool hidden = true;
    public bool autohide = true;

    public override void Initialize() {
        base.Initialize();
        hidden = true;
    }

    public virtual IEnumerator Show(List<int2> slots) {
        Vector3 center = Vector3.zero;
        int count = 0;
        foreach (int2 position in slots)
            if (Slot.all.ContainsKey(position)) {
                center += Slot.all[position].transform.position;
                count++;
            }
        if (count > 0)
            transform.position = center / count;
        hidden = false;
        if (animator)
            yield return animator.PlayAndWait("Show");
        if (autohide)
            StartCoroutine(Autohide());
    }

    public virtual IEnumerator Hide(bool kill = false) {
        if (!hidden) {
            if (animator)
                yield return animator.PlayAndWait("Hide");
            hidden = true;
        }
        if (kill)
            Kill();
    }

    /// <summary>Waits until Slot.interactive changes, then hides and goes.</summary>
    protected virtual IEnumerator Autohide() {
        List<int2> limit = Slot.interactive;
        while (Slot.interactive == limit)
            yield return null;
        yield return StartCoroutine(Hide(true));
    }
}
