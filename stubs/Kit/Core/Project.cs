// Stand-in for the match-three kit's Project: project-wide settings and events.
using UnityEngine;
using UnityEngine.Events;

/// <summary>Project settings: the distance between slot centres, and the content-destroy event.</summary>
public class Project : MonoBehaviourAssistant<Project> {
    /// <summary>Event with the content about to be destroyed.</summary>
    public class SlotContentEvent : UnityEvent<ISlotContent> {
    }

    /// <summary>World distance between neighbouring slot centres.</summary>
    public float slot_offset = 1f;

    /// <summary>Raised before a hit content starts being destroyed.</summary>
    public static UnityEvent<ISlotContent> onSlotContentPrepareToDestroy = new SlotContentEvent();
}
