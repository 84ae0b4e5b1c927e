// Stand-in for the match-three kit's GameCamera: the camera that shows the field.
using System.Linq;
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
        Vector3 min = Slot.all.Values.First().transform.position, max = min;
        foreach (Slot slot in Slot.all.Values) {
            min = Vector3.Min(min, slot.transform.position);
            max = Vector3.Max(max, slot.transform.position);
        }
        float offset = Project.main.slot_offset;
        float height = max.y - min.y + offset * 2;
        float width = max.x - min.x + offset * 2;
        Vector3 center = (min + max) / 2;
        cam.transform.position = new Vector3(center.x, center.y, cam.transform.position.z);
        cam.orthographicSize = Mathf.Max(height / 2, width / 2 / cam.aspect);
    }
}
