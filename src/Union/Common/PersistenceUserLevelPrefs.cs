using System;
using UnityEngine;

namespace Union.Common
{
/// <summary>
/// The saved prefs of one user for one level; games add their values and save them under the
/// prefix given with the Save and Load helpers.
/// </summary>
[Serializable]
public class PersistenceUserLevelPrefs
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

   // PlayerPrefs helpers: a missing key loads the default given.

   protected void SaveBool(string key, bool value)
   { PlayerPrefs.SetInt(key, value ? 1 : 0); }

   protected void SaveInt(string key, int value)
   { PlayerPrefs.SetInt(key, value); }

   protected void SaveFloat(string key, float value)
   { PlayerPrefs.SetFloat(key, value); }

   protected bool LoadBool(string key, bool defaultValue)
   { return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0; }

   protected int LoadInt(string key, int defaultValue)
   { return PlayerPrefs.GetInt(key, defaultValue); }

   protected float LoadFloat(string key, float defaultValue)
   { return PlayerPrefs.GetFloat(key, defaultValue); }
}

} // Union.Common
