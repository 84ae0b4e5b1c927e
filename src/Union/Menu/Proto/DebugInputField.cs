using UnityEngine;

namespace Union.Menu.Proto
{
    /// <summary>
    /// The debug console's input line: the last line entered waits in LastText for the handlers.
    /// </summary>
    public class DebugInputField : MonoBehaviour
    {
        /// <summary>
        /// The last line entered; a handler clears it, or hands the rest on with the OK prefix.
        /// </summary>
        public static string LastText = null;

        public const string LastText_PrintPrefix_OK = "OK:";
    }
}
