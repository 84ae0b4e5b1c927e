using System;
using UnityEngine;

namespace Union.Common
{
/// <summary>
/// The saved prefs of one level, for every user; games add their values and save them under the
/// prefix given.
/// </summary>
[Serializable]
public class PersistenceLevelPrefs
{
   public virtual void OnPrefsIsSaving(string prefix)
   { }

   public virtual void OnPrefsIsLoading(string prefix)
   { }

   /// <summary>
   /// Called when the level's values are cleared; there is nothing to clear here.
   /// </summary>
   public virtual void OnLevelIsClearing()
   { }
}

} // Union.Common
