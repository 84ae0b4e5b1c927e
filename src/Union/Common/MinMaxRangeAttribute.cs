using UnityEngine;

namespace Union.Common
{
/// <summary>
/// Bounds of the values an inspector lets a MinMaxRange field take; only an editor reads them, so
/// nothing keeps them here.
/// </summary>
public class MinMaxRangeAttribute : PropertyAttribute
{
   public MinMaxRangeAttribute(float min, float max)
   { }
}

} // Union.Common
