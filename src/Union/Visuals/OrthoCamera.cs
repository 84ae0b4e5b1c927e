using UnityEngine;
using Union.Common;

namespace Union.Visuals
{
    /// <summary>
    /// The orthographic main camera, with its fader (a child; a black one is made when it has none).
    /// </summary>
    public class OrthoCamera : BaseCamera
    {
        private FaderSprite faderSprite = null;

        public FaderSprite FaderSprite
        {
            get
            {
                if (faderSprite == null)
                {
                    faderSprite = GetComponentInChildren<FaderSprite>(true);
                }
                if (faderSprite == null)
                {
                    faderSprite = Toolkit.CreateObject<FaderSprite>("Fader", transform, false);
                    faderSprite.Color = Color.black;
                }
                return faderSprite;
            }
        }
    }
}
