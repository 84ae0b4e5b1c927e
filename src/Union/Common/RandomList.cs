using System;
using UnityEngine;

namespace Union.Common
{
/// <summary>
/// A series of random numbers; the same Seed (when not 0) gives the same series.
/// </summary>
[Serializable]
public class RandomList
{
   public int Seed = 0;

   [NonSerialized]
   private System.Random mRandom = null;

   /// <summary>
   /// The next number from min (included) to max (excluded).
   /// </summary>
   public int Range(int min, int max)
   {
      if (mRandom == null)
         mRandom = (Seed != 0) ? new System.Random(Seed) : new System.Random();
      return (max > min) ? mRandom.Next(min, max) : min;
   }
}

} // Union.Common
