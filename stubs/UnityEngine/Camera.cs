// Stand-in for the Unity engine: orthographic cameras and screen/world conversion.
using System.Collections.Generic;

namespace UnityEngine {
    /// <summary>An orthographic camera: the screen shows 2*orthographicSize units of height around its position.</summary>
    public sealed class Camera : Behaviour {
        static readonly List<Camera> s_All = new List<Camera>();
        [field: SerializeField] public float orthographicSize { get; set; } = 5f;

        internal override void OnAttached() { s_All.Add(this); }
        internal override void OnDetached() { s_All.Remove(this); }

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main {
            get {
                foreach (Camera c in s_All)
                    if (!c.m_Destroyed && c.enabled && c.m_GameObject.activeInHierarchy && c.m_GameObject.tag == "MainCamera") return c;
                return null;
            }
        }
        /// <summary>Screen width / height.</summary>
        public float aspect { get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; } }

        /// <summary>Screen pixels to world; z of the result is the camera's z plus the screen z.</summary>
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
    }
}
