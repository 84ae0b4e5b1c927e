using System;

namespace Union.Common
{
/// <summary>
/// A series of random numbers.
/// </summary>
[Serializable]
public class RandomList
{
   [NonSerialized]
   private System.Random mRandom = new System.Random();

   /// <summary>
   /// The next number from min (included) to max (excluded); min when the range is empty.
   /// </summary>
   public int Range(int min, int max)
   {
      return mRandom.Next(min, max);
   }
}

} // Union.Common
