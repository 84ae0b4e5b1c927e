// Stand-in for the Unity engine: orthographic cameras and screen/world conversion.
using System.Collections.Generic;

namespace UnityEngine {
    /// <summary>An orthographic camera: screen pixels map to the view of height 2*orthographicSize around its position.</summary>
    public sealed class Camera : Behaviour {
        static readonly List<Camera> s_All = new List<Camera>();
        [field: SerializeField] public float orthographicSize { get; set; } = 5f;
        [field: SerializeField] public bool orthographic { get; set; } = true;
        [field: SerializeField] public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        [field: SerializeField] public float depth { get; set; }

        internal override void OnAttached() { s_All.Add(this); }
        internal override void OnDetached() { s_All.Remove(this); }

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main {
            get {
                foreach (Camera c in s_All)
                    if (!c.m_Destroyed && c.enabled && c.m_GameObject.activeInHierarchy && c.m_GameObject.CompareTag("MainCamera")) return c;
                return null;
            }
        }
        public float aspect { get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        /// <summary>z of the result is the camera's z plus the screen z.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) {
            float h = orthographicSize, w = h * aspect;
            var local = new Vector3((position.x / Screen.width * 2f - 1f) * w, (position.y / Screen.height * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 position) {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = orthographicSize, w = h * aspect;
            return new Vector3((local.x / w + 1f) / 2f * Screen.width, (local.y / h + 1f) / 2f * Screen.height, local.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z); }
        public Vector3 ViewportToWorldPoint(Vector3 position) { return ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z)); }
        public Vector3 WorldToViewportPoint(Vector3 position) { Vector3 s = WorldToScreenPoint(position); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
    }
}
