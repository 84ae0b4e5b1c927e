// Stand-in for the Unity engine: UI behaviours and graphics (Graphic, Image, Text, CanvasScaler) as plain holders.
namespace UnityEngine.EventSystems {
    /// <summary>Base of the UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI {
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : EventSystems.UIBehaviour {
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic {
        [field: SerializeField] public Sprite sprite { get; set; }
    }

    public class Text : MaskableGraphic {
        [SerializeField] string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    [RequireComponent(typeof(RectTransform))]
    public class CanvasScaler : EventSystems.UIBehaviour {
        [field: SerializeField] public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
    }
}
