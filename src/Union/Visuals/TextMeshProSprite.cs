using UnityEngine;
using TMPro;

namespace Union.Visuals
{
    /// <summary>
    /// A text (TextMeshPro) used as a sprite: its colour and transparency go to the text.
    /// </summary>
    [RequireComponent(typeof(TextMeshPro))]
    public class TextMeshProSprite : AnySprite
    {
        public string Text
        {
            get { return GetComponent<TextMeshPro>().text; }
            set { GetComponent<TextMeshPro>().text = value; }
        }

        protected override Color RendererColor
        {
            get { return GetComponent<TextMeshPro>().color; }
            set { GetComponent<TextMeshPro>().color = value; }
        }
    }
}
