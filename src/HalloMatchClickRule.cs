using Union.Visuals;
using Union.Common;

using UnityEngine;

/// <summary>
/// Match click stuff: click on Box, hp check, timer check, match find, destroy, etc.
/// </summary>
public class HalloMatchClickRule : ExtendedMatchClickRule
{
}
