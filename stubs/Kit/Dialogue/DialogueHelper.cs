// Stands in for the match-three kit's DialogueHelper: the tutorial hint that points at slots.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A hint (a pointing hand) that runs over its slots: along them and back to the start (Path),
/// back and forth (PingPong) or around their centre (Circle), one round per loopTime. With
/// autohide it goes away once the player makes a move; one hint shows at a time.
/// </summary>
public class DialogueHelper : MonoBehaviour {

    public enum LoopingMode { Path, PingPong, Circle }

    static DialogueHelper active;

    /// <summary>A program start (PlayerLoop.Reset): no helper shows.</summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    static void ResetStatics() {
        active = null;
    }

    public LoopingMode loopingMode = LoopingMode.Path;
    public bool autohide = true;
    public float loopTime = 1f;
    public float circleRadius = 0.5f;

    /// <summary>Removes the hint that shows.</summary>
    public static void StopActive() {
        if (active)
            Destroy(active.gameObject);
        active = null;
    }

    public IEnumerator Show(List<int2> slots) {
        if (active != this)
            StopActive();
        active = this;

        List<Vector3> points = new List<Vector3>();
        foreach (int2 position in slots)
            if (Slot.all.ContainsKey(position))
                points.Add(Slot.all[position].transform.position);
        if (points.Count == 0) {
            StopActive();
            yield break;
        }

        int moves = SessionInfo.current != null ? SessionInfo.current.GetMovesCount() : 0;
        float time = 0;
        while (true) {
            if (autohide && SessionInfo.current != null && SessionInfo.current.GetMovesCount() != moves)
                break;
            transform.position = GetPoint(points, loopTime > 0 ? (time / loopTime) % 1f : 0);
            yield return null;
            time += Time.deltaTime;
        }
        if (active == this)
            StopActive();
    }

    /// <summary>The hint's place at the part t (0..1) of a round.</summary>
    Vector3 GetPoint(List<Vector3> points, float t) {
        if (loopingMode == LoopingMode.Circle) {
            Vector3 center = Vector3.zero;
            foreach (Vector3 point in points)
                center += point;
            center /= points.Count;
            float angle = t * 2 * Mathf.PI;
            return center + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0) * circleRadius;
        }
        if (points.Count == 1)
            return points[0];
        if (loopingMode == LoopingMode.PingPong)
            t = t < 0.5f ? t * 2 : 2 - t * 2;
        float position = t * (points.Count - 1);
        int index = Mathf.Min(Mathf.FloorToInt(position), points.Count - 2);
        return Vector3.Lerp(points[index], points[index + 1], position - index);
    }
}
