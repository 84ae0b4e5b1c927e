// Stand-in for the Unity engine: renderers, sprites, textures, meshes, particles and audio as plain holders.
using System;

namespace UnityEngine {
    public class Renderer : Component {
        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public string sortingLayerName { get; set; } = "Default";
        [field: SerializeField] public int sortingOrder { get; set; }
    }

    public sealed class SpriteRenderer : Renderer {
        [field: SerializeField] public Sprite sprite { get; set; }
        [field: SerializeField] public Color color { get; set; } = Color.white;
    }

    public class Texture : Object { }

    /// <summary>Blank art: nothing reads its pixels, so only the sprites made from it keep a size.</summary>
    public sealed class Texture2D : Texture {
        public Texture2D(int width, int height) { }
    }

    /// <summary>A sprite: a rect of a texture with a pivot; bounds are in units (pixels / pixelsPerUnit).</summary>
    public sealed class Sprite : Object {
        Rect m_Rect;
        Vector2 m_Pivot;
        float m_PixelsPerUnit;
        Sprite() { }

        /// <summary>pivot is relative to the rect (0..1).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            return new Sprite { m_Rect = rect, m_Pivot = Vector2.Scale(pivot, rect.size), m_PixelsPerUnit = pixelsPerUnit };
        }

        public Rect textureRect { get { return m_Rect; } }
        public Bounds bounds {
            get {
                Vector2 size = m_Rect.size / m_PixelsPerUnit, center = (m_Rect.size / 2f - m_Pivot) / m_PixelsPerUnit;
                return new Bounds(center, new Vector3(size.x, size.y, 0.2f));
            }
        }
    }

    public sealed class Mesh : Object {
        Vector3[] m_Vertices = new Vector3[0];
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
    }

    /// <summary>Particles are not simulated: Play/Stop and the start lifetime give honest isPlaying/isEmitting.</summary>
    public sealed class ParticleSystem : Component {
        [SerializeField] float m_Duration = 5f, m_StartLifetime = 5f, m_RateOverTime = 10f;
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_StopTime = float.PositiveInfinity;

        [field: SerializeField] public uint randomSeed { get; set; }
        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        /// <summary>Emitting from Play until Stop (looping, Unity's default); playing until the last particles' lifetime after Stop.</summary>
        public bool isEmitting { get { return m_Playing && Time.time < m_StopTime; } }
        public bool isPlaying { get { return m_Playing && Time.time < m_StopTime + m_StartLifetime; } }
        public void Play() { m_Playing = true; m_StopTime = float.PositiveInfinity; }
        public void Stop() { if (isEmitting) m_StopTime = Time.time; }

        public struct MainModule {
            readonly ParticleSystem m_PS;
            internal MainModule(ParticleSystem ps) { m_PS = ps; }
            public float duration { get { return m_PS.m_Duration; } set { m_PS.m_Duration = value; } }
            public float startLifetimeMultiplier { get { return m_PS.m_StartLifetime; } set { m_PS.m_StartLifetime = value; } }
        }

        public struct EmissionModule {
            readonly ParticleSystem m_PS;
            internal EmissionModule(ParticleSystem ps) { m_PS = ps; }
            public MinMaxCurve rateOverTime { get { return new MinMaxCurve(m_PS.m_RateOverTime); } set { m_PS.m_RateOverTime = value.constant; } }
        }

        public struct MinMaxCurve {
            public MinMaxCurve(float constant) { this.constant = constant; }
            public float constant { get; set; }
        }
    }

    /// <summary>No audio is loaded here, so a clip has no samples.</summary>
    public sealed class AudioClip : Object {
        public float length { get { return 0f; } }
    }

    /// <summary>Nothing is heard; isPlaying follows the clip's length in real time.</summary>
    public sealed class AudioSource : Behaviour {
        [NonSerialized] float m_Start = float.NegativeInfinity;
        [NonSerialized] bool m_Playing;
        [field: SerializeField] public AudioClip clip { get; set; }
        public bool isPlaying { get { return m_Playing && clip != null && Time.unscaledTime < m_Start + clip.length; } }
        public void Play() { m_Playing = true; m_Start = Time.unscaledTime; }
        public void Stop() { m_Playing = false; }
    }
}
