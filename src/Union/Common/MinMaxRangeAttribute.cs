using UnityEngine;

namespace Union.Common
{
/// <summary>
/// Bounds of the values an inspector lets a MinMaxRange field take.
/// </summary>
public class MinMaxRangeAttribute : PropertyAttribute
{
   public readonly float Min;
   public readonly float Max;

   public MinMaxRangeAttribute(float min, float max)
   {
      Min = min;
      Max = max;
   }
}

} // Union.Common
