// Stand-in for the match-three kit's ISlotContent: base of everything that sits in a slot (chips, blocks, modifiers).
using System.Collections;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// A content of a slot. Hit() destroys it: the prepare-to-destroy event, the goals' CheckTargets
/// (with a collection effect for a target), then its Destroying routine (IDestroyable) or its
/// "Destroying" clip, and then it leaves the slot and is killed. An ILayered content loses a layer
/// per hit instead, until its last one.
/// </summary>
public abstract class ISlotContent : ILiveContent {
    /// <summary>Slot the content is in (kept while it is being destroyed).</summary>
    public Slot slot;
    public bool destroying;
    /// <summary>The hit that destroys it, or null.</summary>
    public HitContext context;
    /// <summary>Short tag of the content kind (inspector).</summary>
    public string shortName;
    /// <summary>Name of the prefab it was emitted from (a rule may rename the object).</summary>
    internal string prefabName;

    public IColored colored {
        get { return this as IColored; }
    }

    /// <summary>What a match beside slot is worth through this content: the incomplete goals' interest in it, for a block; 0 for others.</summary>
    public int GetAssessOnSideOf(Slot slot) {
        if (!(this is IBlock) || SessionInfo.current == null || !this.slot) return 0;
        int value = 0;
        foreach (ILevelGoal goal in SessionInfo.current.GetGoals())
            if (!goal.IsComplete()) value += goal.GetAssess(this.slot);
        return value;
    }

    public void Hit(HitContext context) {
        Hit(context, false);
    }

    /// <summary>The hit; with score, the reward (destroyReward or destroyLayerReward, else 1) goes to the running session.</summary>
    internal void Hit(HitContext context, bool score) {
        if (destroying) return;
        ILayered layered = this as ILayered;
        if (layered != null && layered.layer > 1) {
            layered.OnChangeLayer(layered.layer - 1);
            if (score) Score(layered.destroyLayerReward);
            return;
        }
        destroying = true;
        this.context = context;
        OnStartDestroying();
        Project.onSlotContentPrepareToDestroy.Invoke(this);
        IDestroyable destroyable = this as IDestroyable;
        if (score) Score(destroyable != null ? destroyable.destroyReward : 1);
        if (SessionInfo.current != null) SessionInfo.current.CheckTargets(this);
        StartCoroutine(DestroyingRoutine());
    }

    void Score(int reward) {
        if (SessionInfo.current == null || !SessionInfo.current.isPlaying) return;
        SessionInfo.current.AddScorePoint(reward);
        ScoreEffect.ShowScore(transform.position, reward, colored != null ? colored.color : ItemColor.Unknown, 1, null);
    }

    /// <summary>Called when the content starts being destroyed.</summary>
    public virtual void OnStartDestroying() {
    }

    IEnumerator DestroyingRoutine() {
        IDestroyable destroyable = this as IDestroyable;
        if (destroyable != null)
            yield return destroyable.Destroying();
        else if (animator)
            yield return animator.PlayAndWait("Destroying");
        LeaveSlot();
        Kill();
    }

    /// <summary>Takes the content off the field at once: no event, no score, no goals.</summary>
    public void Hide() {
        LeaveSlot();
        Kill();
    }

    internal void LeaveSlot() {
        if (!slot) return;
        if (slot.chip == this) slot.chip = null;
        if (slot.block == this) {
            slot.block = null;
            slot.gravity = true;
        }
        slot.modifiers.Remove(this as ISlotModifier);
    }

    /// <summary>Writes the content's own attributes into its design/save element.</summary>
    public virtual void Serialize(XElement xContent) {
    }

    /// <summary>Reads the content's own attributes of a design/save element into its design info.</summary>
    public virtual void Deserialize(XElement xContent, SlotContent slotContent) {
    }
}
