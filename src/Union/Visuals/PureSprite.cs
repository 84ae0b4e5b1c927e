using UnityEngine;

namespace Union.Visuals
{
    /// <summary>
    /// A sprite drawn by a SpriteRenderer of its object.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class PureSprite : AnySprite
    {
        /* nothing particular */
    }
}
