// Stand-in for the match-three kit's Project: project-wide settings and events.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Yurowm.GameCore;

/// <summary>Project settings: the distance between slot centres, the content-destroy event and the bomb mixes.</summary>
public class Project : MonoBehaviourAssistant<Project> {
    /// <summary>Event with the content about to be destroyed.</summary>
    public class SlotContentEvent : UnityEvent<ISlotContent> {
    }

    /// <summary>World distance between neighbouring slot centres.</summary>
    public float slot_offset = 1f;

    /// <summary>Raised before a hit content starts being destroyed.</summary>
    public static UnityEvent<ISlotContent> onSlotContentPrepareToDestroy = new SlotContentEvent();

    /// <summary>A program start (PlayerLoop.Reset): the event has no listeners.</summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    static void ResetStatics() {
        onSlotContentPrepareToDestroy = new SlotContentEvent();
    }

    /// <summary>What two bombs swapped together do (pairs of prefabs, either order).</summary>
    public List<BombMix> bombMixes = new List<BombMix>();

    /// <summary>The mix of two chips, found by their names through BombMix.Comparer, or null.</summary>
    public IChipMix GetMix(IChip first, IChip second) {
        BombMix found;
        HashSet<BombMix> mixes = new HashSet<BombMix>(bombMixes, new BombMix.Comparer());
        return mixes.TryGetValue(new BombMix { firstBomb = first, secondBomb = second }, out found) ? found.mix : null;
    }
}
