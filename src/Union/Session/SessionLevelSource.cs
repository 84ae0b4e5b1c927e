using UnityEngine;
using Union.Common;

namespace Union.Session
{
    /// <summary>
    /// A level a session scene can play; the persistence globals hold them as children and load the
    /// current one when the scene starts.
    /// </summary>
    public class SessionLevelSource : LoadableComponent
    {
        /* nothing particular */
    }
}
