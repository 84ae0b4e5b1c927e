using UnityEngine;
using Union.Common;

namespace Union.Visuals
{
    /// <summary>
    /// Base of the game's camera components (on the object of a Camera).
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class BaseCamera : LoadableComponent
    {
        /* nothing particular */
    }
}
