using System;
using UnityEngine;

namespace Union.Common
{
/// <summary>
/// A range of floats from Min to Max.
/// </summary>
[Serializable]
public class MinMaxRange
{
   public float Min;
   public float Max;

   public MinMaxRange(float min, float max)
   {
      Min = min;
      Max = max;
   }

   public float Center
   {
      get { return (Min+Max)*0.5f; }
   }

   /// <summary>
   /// The value at this ratio of the range: 0 gives Min, 1 gives Max.
   /// </summary>
   public float GetValue(float ratio)
   {
      return Min + (Max-Min)*ratio;
   }
}

} // Union.Common
