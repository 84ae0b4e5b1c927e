using UnityEngine;
using Union.Common;

namespace Union.Menu
{
    /// <summary>
    /// A menu: an object shown or hidden by the menu transitions (found by its object's name).
    /// </summary>
    public class Menu : LoadableComponent
    {
        /// <summary>
        /// A music name meaning: stop the music.
        /// </summary>
        public const string StopMusicName = "-stop-";
    }
}
