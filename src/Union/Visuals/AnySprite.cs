using UnityEngine;
using Union.Common;

namespace Union.Visuals
{
    /// <summary>
    /// A sprite-like visual (a SpriteRenderer here) with a colour and a local transparency that
    /// multiplies into the colour's alpha.
    /// </summary>
    public class AnySprite : LoadableComponent
    {
        [SerializeField]
        private Color color = Color.white;
        [SerializeField]
        private bool isColorRead = false;
        [SerializeField]
        private float localTransparency = 1.0f;

        public SpriteRenderer SpriteRenderer
        {
            get { return GetComponent<SpriteRenderer>(); }
        }

        public Sprite Sprite
        {
            get
            {
                SpriteRenderer spriteRenderer = SpriteRenderer;
                return (spriteRenderer != null) ? spriteRenderer.sprite : null;
            }
            set
            {
                this.AddOneComponent<SpriteRenderer>().sprite = value;
                if (isColorRead)
                {
                    ApplyColor();
                }
            }
        }

        /// <summary>
        /// The colour, without the local transparency (first read from the renderer).
        /// </summary>
        public Color Color
        {
            get
            {
                ReadColor();
                return color;
            }
            set
            {
                color = value;
                isColorRead = true;
                ApplyColor();
            }
        }

        /// <summary>
        /// The opacity of this sprite, from 0 (unseen) to 1: the renderer's alpha is Color's alpha
        /// times this.
        /// </summary>
        public float LocalTransparency
        {
            get { return localTransparency; }
            set
            {
                ReadColor();
                localTransparency = value;
                ApplyColor();
            }
        }

        /// <summary>
        /// The colour of the renderer shown.
        /// </summary>
        protected virtual Color RendererColor
        {
            get
            {
                SpriteRenderer spriteRenderer = SpriteRenderer;
                return (spriteRenderer != null) ? spriteRenderer.color : Color.white;
            }
            set
            {
                SpriteRenderer spriteRenderer = SpriteRenderer;
                if (spriteRenderer != null)
                {
                    spriteRenderer.color = value;
                }
            }
        }

        private void ReadColor()
        {
            if (!isColorRead)
            {
                color = RendererColor;
                isColorRead = true;
            }
        }

        private void ApplyColor()
        {
            Color shown = color;
            shown.a *= localTransparency;
            RendererColor = shown;
        }
    }
}
