using System.Collections.Generic;
using UnityEngine;

namespace Union.Common
{
/// Followers:
///  It should follow a given value or angle within a specified range of value.

[System.Serializable]
public class FollowerValue
{
   private float mCurrentValue;
   private float mNextValue;

   // No property (to can be serialized).
   public float Friction = 1.0f;
   public float FollowerMinDistance = 0.1f;

   // Returns the current value.
   
   public float CurrentValue
   {
      get { return mCurrentValue; }
      set { ResetValue(value); }
   }

   // Returns (or sets) the next value.
   
   public float NextValue
   {
      get { return mNextValue; }
      set { SetValue(value); }
   }
   
   // Returns true if the value is following the next value.

   public bool IsFollowing
   { get { return mCurrentValue != mNextValue; } }

   // Immediately replaces the current value with the new one.

   public void ResetValue(float value)
   {
      mCurrentValue = mNextValue = value;
   }

   // Set value to follow.
   
   public void SetValue(float value)
   {
      mNextValue = value;
   }

   // Should be called during the update process.

   public void UpdateValue()
   {
      if (mNextValue == mCurrentValue)
         return;
      // Moves a fraction Friction*dt of the gap each frame. For example, Friction 5 at dt 0.02
      // closes 10%; at 1/dt or above it jumps straight to the target.
      float ratio = Mathf.Clamp(Friction * Time.deltaTime, 0.0f, 1.0f);
      mCurrentValue += (mNextValue - mCurrentValue) * ratio;
      // Snaps to the target inside this distance, so the approach ends instead of creeping on
      // forever.
      if (Mathf.Abs(mNextValue-mCurrentValue) <= FollowerMinDistance)
         mCurrentValue = mNextValue;
   }
}

[System.Serializable]
public class FollowerAngle
{
   
   private float mCurrentAngle;
   private float mNextAngle;

   // No property (to can be serialized).
   public float Friction = 1.0f;
   public float FollowerMinDistance = 0.1f;

   // Returns the current angle.
   
   public float CurrentAngle
   {
      get { return mCurrentAngle; }
      set { ResetAngle(value); }
   }

   // Set next angle.
   
   public float NextAngle
   {
      get { return mNextAngle; }
      set { SetAngle(value); }
   }
   
   // if the angle is following the next angle.

   public bool IsFollowing
   { get { return mCurrentAngle != mNextAngle; } }

   // Immediately replaces the current angle with the new one.

   public void ResetAngle(float angle)
   {
      mCurrentAngle = mNextAngle = Toolkit.GetAngle360(angle);
   }

   // Set angle to follow.
   
   public void SetAngle(float angle)
   {
      mNextAngle = Toolkit.GetAngle360(angle);
   }

   // Should be called during the update process.

   public void UpdateAngle()
   {
      if (mNextAngle == mCurrentAngle)
         return;
      float ratio = Mathf.Clamp(Friction * Time.deltaTime, 0.0f, 1.0f);
      // Takes the shortest way round: going from 350 to 10 moves by +20, not -340.
      float offsetAngle = Toolkit.GetAngle180(mNextAngle-mCurrentAngle);
      mCurrentAngle = Toolkit.GetAngle360(mCurrentAngle + offsetAngle * ratio);
      // The snap measures the shortest way round too, so 359.95 to 0 is snapped.
      if (Mathf.Abs(Toolkit.GetAngle180(mNextAngle-mCurrentAngle)) <= FollowerMinDistance)
         mCurrentAngle = mNextAngle;
   }
}

/// <summary>
/// Moves toward the target past it and back, swinging along a cosine. A new target set mid-move
/// chains a fresh unit, and the old unit keeps settling underneath it.
/// </summary>
[System.Serializable]
public class FollowerValueByOvershoot
{
   public float OvershootBase = 0.0f;
   public float OvershootRatio = 0.0f;
   public float OvershootReference = 1.0f;

   public float TimeReference = 1.0f;
   public float TimeMin = 1.0f;

   public float LoopTimeReference = 1.0f;
   public float LoopTimeMin = 1.0f;

   public float FollowerMinDistance = 0.1f;

   public float LimitMin = float.MinValue;
   public float LimitMax = float.MaxValue;

   // Returns the current value.

   public float CurrentValue
   {
      get
      {
         // Start with the last unit value.
         float res = unit.CurrentValue;
         // Compute value from the first unit.
         for (FollowerValueByOvershootUnit prev = unit.Prev; prev != null; prev = prev.Prev)
            res += prev.CurrentValue - prev.NextValue;
         // Value result.
         return res;
      }
      set { ResetValue(value); }
   }

   // Returns (or sets) the next value.
   
   public float NextValue
   {
      get { return unit.NextValue; }
      set { SetValue(value); }
   }
   
   // Returns true if the value is following the next value.

   public bool IsFollowing
   { get { return unit.IsFollowing; } }

// Set the limits extended by the overshoot.

   public void SetLimitsOvershooted(float min, float max, float ratio=0.0f, float change = -1.0f)
   {
      if (change < 0.0f)
         change = (max - min) / 2.0f;
      LimitMin = min - ratio * (OvershootBase + OvershootRatio * change);
      LimitMax = max + ratio * (OvershootBase + OvershootRatio * change);
   }

// Immediately replaces the current value with the new one.

   public void ResetValue(float value)
   {
      // Limit value.
      value = Mathf.Clamp(value, LimitMin, LimitMax);
      // Set new value (it reset any internal states).
      unit.IsFollowing = false;
      unit.CurrentValue = unit.NextValue = unit.OvershootValue = value;
      unit.OvershootOffset = 0.0f;
      unit.Timer = 0.0f;
      // Recycle units if needed.
      FollowerValueByOvershootUnit tmpUnit = unit;
      // Moves the whole previous chain into the free list so it can be reused.
      for (;;)
      {
         FollowerValueByOvershootUnit tmpPrev = tmpUnit.Prev;
         tmpUnit.Prev = null;
         if (tmpPrev == null)
            break; // Stop here.
         freeUnits.Add(tmpPrev);
         tmpUnit = tmpPrev;
      }
   }

   // Set value to follow.
   
   public void SetValue(float value, float overshootRatio=1.0f)
   {
      // Limit value.
      value = Mathf.Clamp(value, LimitMin, LimitMax);
      if (unit.NextValue == value)
         return;

   // Recycle last unit if needed.
      if (unit.IsFollowing)
      {
         FollowerValueByOvershootUnit tmpUnit = unit;
         // Add a new unit.
         if (freeUnits.Count <= 0)
            unit = new FollowerValueByOvershootUnit();
         else
         {
            // Get next free unit.
            unit = freeUnits[freeUnits.Count-1];
            freeUnits.RemoveAt(freeUnits.Count-1);
         }
         // Set the floating current value of the new unit will be.
         unit.Prev = tmpUnit;
         unit.CurrentValue = unit.Prev.NextValue;
      }

   // Set the new value to follow (and remove the offset).

      // Update the unit states.
      unit.IsFollowing = true;
      unit.NextValue = value;
      unit.OvershootValue = unit.CurrentValue;
      unit.OvershootOffset = 0.0f;
      unit.Timer = 0.0f;
      unit.LoopRatio = 0.0f;
      // Get overshoot (minimum, maximum) value range.
      float overshootMinRange, overshootMaxRange;
      GetOvershootRange(unit, out overshootMinRange, out overshootMaxRange);

   // Make the overshoot value which is an offset of the next one.

      float diff = unit.NextValue-unit.CurrentValue;
      // For example, base 0.5, ratio 0.2 and a gap of 10 give an offset of 2.5 past the start.
      float overshootOffset = (OvershootBase + OvershootRatio * Mathf.Abs(diff)) * overshootRatio;
      if (diff > 0.0f)
      {
         // Set the overshoot normally.
         unit.OvershootOffset = + overshootOffset;
         // Check if the overshoot can be up from the next value.
         float tmpOvershootOffset = unit.CurrentValue + 2.0f * unit.OvershootOffset;
         // The swing reaches current+2*offset, so the offset is halved to stay within the allowed
         // range.
         if (tmpOvershootOffset > overshootMaxRange)
            unit.OvershootOffset = (overshootMaxRange - unit.CurrentValue) / 2.0f;
      }
      else
      {
         // Set the overshoot normally.
         unit.OvershootOffset = - overshootOffset;
         // Check if the overshoot can be up from the next value.
         float tmpOvershootOffset = unit.CurrentValue + 2.0f * unit.OvershootOffset;
         if (tmpOvershootOffset < overshootMinRange)
            unit.OvershootOffset = (overshootMinRange - unit.CurrentValue) / 2.0f;
      }
      // Compute the overshoot value from the next value and the overshoot offset.
      unit.OvershootValue = unit.CurrentValue + unit.OvershootOffset;

   // Update the time of the unit.

      // Define time ratio from overshoot value.
      float timeRef = (OvershootReference > 0.0f ? Mathf.Clamp(overshootOffset / OvershootReference, 0.0f, 1.0f) : 1.0f);
      // Larger overshoots take longer, scaled linearly from TimeMin up to TimeReference once the
      // offset reaches OvershootReference.
      unit.Time = timeRef * (TimeReference - TimeMin) + TimeMin;
// Log unit.
Debug.Log("OVERSHOOT: current:"+unit.CurrentValue+", next:"+unit.NextValue+", overshoot:"+unit.OvershootValue+"/"+unit.OvershootOffset+" t:"+unit.Time);

   }

   // Should be called during the update process.

   public void UpdateValue()
   {
      UpdateUnit(unit);
   }

// Iterate on units.

   private void UpdateUnit(FollowerValueByOvershootUnit current)
   {
      // Skip if not following.
      if (!current.IsFollowing)
         return;
      // Unit iteration.
      FollowerValueByOvershootUnit tmpPrev = current.Prev;
      if (tmpPrev != null)
      {
         UpdateUnit(tmpPrev);
         // Recycle unit if needed.
         if (!tmpPrev.IsFollowing)
         {
            freeUnits.Add(tmpPrev);
            current.Prev = null;
         }
      }

   // When time is up, there is no looping.

      current.Timer += Time.deltaTime;
      if (current.Timer >= current.Time)
      {
         current.CurrentValue = current.OvershootValue = current.NextValue;
         current.OvershootOffset = 0.0f;
         // A unit stays following while an older unit is still settling beneath it.
         if (current.Prev == null)
            current.IsFollowing = false;
         return; // Stop here.
      }

   // Make the next value of the unit by overshoot.

      // Get the overshoot value and offset value, and apply time ratio.
      float overshootValue, overshootOffset;
      GetOvershootValueAndOffset(current, out overshootValue, out overshootOffset);
      // Compute the looping ratio.
      // -> Get looping time according to the time ratio (from 0.0f, and 1.0f).
      // -> Define time ratio from overshoot value.
      float timeRef = (OvershootReference > 0.0f ? Mathf.Clamp(Mathf.Abs(overshootOffset) / OvershootReference, 0.0f, 1.0f) : 1.0f);
      float loopTime = timeRef * (LoopTimeReference - LoopTimeMin) + LoopTimeMin;
      // The phase wraps in 0..1, and the cosine starts at overshootValue minus the offset, which
      // is the start value.
      current.LoopRatio = (loopTime > 0.0f ? ((current.LoopRatio + Time.deltaTime / loopTime) % 1.0f) : 0.0f);
      // Use the looping ratio to offset the value.
      current.CurrentValue = overshootValue - Mathf.Cos(current.LoopRatio * 2.0f * Mathf.PI) * overshootOffset;
   }

   private void GetOvershootRange(FollowerValueByOvershootUnit current, out float min, out float max)
   {
      // Skip if unit is not following.
      if (!current.IsFollowing)
      {
         min = max = current.CurrentValue;
         return; // Stop here.
      }

      // Get current overshoot range.
      float overshootValue, overshootOffset;
      GetOvershootValueAndOffset(current, out overshootValue, out overshootOffset);
      float overshootOffsetAbs = Mathf.Abs(overshootOffset);
      min = overshootValue - overshootOffsetAbs;
      max = overshootValue + overshootOffsetAbs;
      // Get previous unit.
      if (unit.Prev != null)
      {
         float prevOvershootValue, prevOvershootOffset;
         GetOvershootValueAndOffset(unit.Prev, out prevOvershootValue, out prevOvershootOffset);
         min = Mathf.Min(min, prevOvershootValue);
         max = Mathf.Max(max, prevOvershootValue);
      }
      // Extend the range with the limits.
      min = Mathf.Min(min, LimitMin);
      max = Mathf.Max(max, LimitMax);
   }

   // Get time ratio (0.0f to 1.0f) from the current unit (if unit is not following, then get -1.0f).

   private float GetTimeRatio(FollowerValueByOvershootUnit current)
   {
      // Skip if not following.
      if (!current.IsFollowing)
         return -1.0f;
      // Check time range.
      if (current.Time > 0.0f)
         return current.Timer / current.Time;
      // Return max range (does not happen).
      return 1.0f;
   }
   
   // Get the overshoot value and offset from the current unit.
   private void GetOvershootValueAndOffset(FollowerValueByOvershootUnit current, out float overshootValue, out float overshootOffset)
   {
      float timeRatio = GetTimeRatio(current);
      if (timeRatio < 0.0f)
      {
         overshootValue = current.CurrentValue;
         overshootOffset = 0.0f;
      }
      else
      {
         // Both the centre and the amplitude fade linearly toward NextValue over the unit's time.
         overshootValue = current.NextValue - (current.NextValue - current.OvershootValue) * (1.0f-timeRatio);
         overshootOffset = 0.0f - (0.0f - current.OvershootOffset) * (1.0f-timeRatio);
      }
   }

   private List<FollowerValueByOvershootUnit> freeUnits = new List<FollowerValueByOvershootUnit>();

   private FollowerValueByOvershootUnit unit = new FollowerValueByOvershootUnit();

}



[SerializeField]
public class FollowerValueByOvershootUnit
{
   public bool IsFollowing = false;

   public float CurrentValue = 0.0f;
   public float NextValue = 0.0f;
   public float OvershootValue = 0.0f;
   public float OvershootOffset = 0.0f;
   public float Time = 0.0f;
   public float Timer = 0.0f;

   public float LoopRatio = 0.0f;

   public FollowerValueByOvershootUnit Prev = null;

}

} // Union.Common
