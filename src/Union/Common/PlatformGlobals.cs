using UnityEngine;

namespace Union.Common
{
/// <summary>
/// Platform settings of a game, a component of the Globals object; games add their own fields.
/// </summary>
public class PlatformGlobals : LoadableComponent
{
   /* nothing particular */
}

} // Union.Common
