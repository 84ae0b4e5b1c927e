// Stand-in for TextMesh Pro: text components with their per-character text info, and TMP_InputField.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro {
    public struct TMP_CharacterInfo {
        public bool isVisible;
        public int materialReferenceIndex;
        public int vertexIndex;
    }

    public struct TMP_MeshInfo {
        public Mesh mesh;
        public Vector3[] vertices;
    }

    public class TMP_TextInfo {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[0];
    }

    /// <summary>Text with a plain layout: ForceMeshUpdate gives each character a unit quad (four vertices) in one mesh.</summary>
    public abstract class TMP_Text : MaskableGraphic {
        [SerializeField] string m_text = "";
        [NonSerialized] TMP_TextInfo m_TextInfo = new TMP_TextInfo();

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
        public TMP_TextInfo textInfo { get { return m_TextInfo; } }

        public void ForceMeshUpdate() {
            var info = new TMP_TextInfo { characterCount = m_text.Length, characterInfo = new TMP_CharacterInfo[m_text.Length] };
            var vertices = new Vector3[m_text.Length * 4];
            for (int i = 0; i < m_text.Length; i++) {
                // Every char of the string gets an entry here, including rich-text tags such as
                // <b>. With rich text on, which is its default, TextMesh Pro parses those tags out
                // of characterCount and characterInfo.
                info.characterInfo[i] = new TMP_CharacterInfo { isVisible = !char.IsWhiteSpace(m_text[i]), vertexIndex = i * 4 };
                vertices[i * 4] = new Vector3(i, 0f);
                vertices[i * 4 + 1] = new Vector3(i, 1f);
                vertices[i * 4 + 2] = new Vector3(i + 1, 1f);
                vertices[i * 4 + 3] = new Vector3(i + 1, 0f);
            }
            info.meshInfo = new[] { new TMP_MeshInfo { mesh = new Mesh { vertices = vertices }, vertices = vertices } };
            m_TextInfo = info;
        }

        /// <summary>Would upload the mesh to the renderer; nothing is drawn here.</summary>
        public virtual void UpdateGeometry(Mesh mesh, int index) { }
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable {
        [SerializeField] string m_Text = "";
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }
}
