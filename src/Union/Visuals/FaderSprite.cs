using UnityEngine;

namespace Union.Visuals
{
    /// <summary>
    /// A sprite over the camera's view: faded in, it is seen and hides the scene; faded out, it is
    /// unseen and the scene shows.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class FaderSprite : AnySprite
    {
        public bool IsFadedIn
        {
            get { return LocalTransparency >= 1.0f; }
            set { LocalTransparency = value ? 1.0f : 0.0f; }
        }

        public bool IsFadedOut
        {
            get { return LocalTransparency <= 0.0f; }
            set { LocalTransparency = value ? 0.0f : 1.0f; }
        }
    }
}
