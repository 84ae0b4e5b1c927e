// Stand-in for the match-three kit's GameCamera: the camera that shows the field.
using UnityEngine;

/// <summary>The field camera; OnScreenResize frames the field's slots.</summary>
public class GameCamera : MonoBehaviourAssistant<GameCamera> {
    /// <summary>The Camera of GameCamera.main, else Camera.main.</summary>
    public static Camera camera {
        get {
            GameCamera m = main;
            Camera c = m ? m.GetComponent<Camera>() : null;
            return c ? c : Camera.main;
        }
    }

    /// <summary>Centres the camera on the slots and sizes it to show them all with half a slot around.</summary>
    public void OnScreenResize() {
        Camera cam = GetComponent<Camera>();
        if (!cam || Slot.all.Count == 0) return;
        Vector3 min = Vector3.zero, max = Vector3.zero;
        bool first = true;
        foreach (Slot slot in Slot.all.Values) {
            if (!slot) continue;
            Vector3 p = slot.transform.position;
            if (first) {
                min = max = p;
                first = false;
            }
            min = Vector3.Min(min, p);
            max = Vector3.Max(max, p);
        }
        if (first) return;
        float offset = Project.main ? Project.main.slot_offset : 1f;
        float height = max.y - min.y + offset * 2;
        float width = max.x - min.x + offset * 2;
        Vector3 center = (min + max) / 2;
        cam.transform.position = new Vector3(center.x, center.y, cam.transform.position.z);
        cam.orthographicSize = Mathf.Max(height / 2, width / 2 / cam.aspect);
    }
}
