using Union.Visuals;
using Union.Common;

using UnityEngine;

/// <summary>
/// A match swap rule with a controller: Touch, up, down, etc.  
/// </summary>
public class HalloMatchThreeSwapRule : ExtendedMatchThreeSwapRule
{
}
