// Stands in for the match-three kit's TargetPanelPreview: the panel listing the session's goal counters.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// When enabled during a session, fills itself with the preview counters of the session's goals.
/// </summary>
public class TargetPanelPreview : MonoBehaviour {

    public PreviewType type = PreviewType.Target;

    protected void OnEnable() {
        if (SessionInfo.current != null)
            EmitCounters();
    }

    /// <summary>Replaces the panel's counters by one set per goal of the current session; each counter gets its goal.</summary>
    public virtual List<TargetCounter> EmitCounters() {
        foreach (TargetCounter old in GetComponentsInChildren<TargetCounter>(true))
            Destroy(old.gameObject);
        List<TargetCounter> result = new List<TargetCounter>();
        SessionInfo session = SessionInfo.current;
        foreach (ILevelGoal goal in session.GetGoals())
            foreach (TargetCounter counter in goal.GetPreviewCounters(goal, session.design, goal.info, type)) {
                counter.SetGoal(goal);
                counter.transform.SetParent(transform, false);
                result.Add(counter);
            }
        return result;
    }
}
