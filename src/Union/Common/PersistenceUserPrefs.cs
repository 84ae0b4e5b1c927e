using System;
using System.Globalization;
using UnityEngine;

namespace Union.Common
{
/// <summary>
/// The saved prefs of one user: language, last played level, achievements and the user's level
/// prefs (made through the On* hooks). Saved under the prefix given + the value names.
/// </summary>
[Serializable]
public abstract class PersistenceUserPrefs
{
   public string LanguageCode
   { get; set; }

   public int LastPlayedLevelIndex
   { get; set; }

   /// <summary>
   /// The achievements earned, one bit each.
   /// </summary>
   public int AchivementsMask
   { get; set; }

   /// <summary>
   /// The user's prefs of the level of this index, made (with the ones before) when new.
   /// </summary>
   internal PersistenceUserLevelPrefs GetLevel(int index)
   {
      return MakeLevels(index+1)[index];
   }

   private PersistenceUserLevelPrefs[] MakeLevels(int count)
   {
      PersistenceUserLevelPrefs[] levels = OnGettingLevelPrefs();
      if (levels.Length < count)
      {
         OnNewLevelPrefs(count);
         levels = PersistencePrefs.CopyInto(levels, OnGettingLevelPrefs());
      }
      for (int i=0; i<levels.Length; i++)
      {
         if (levels[i] == null)
            levels[i] = OnNewLevelPrefs();
      }
      return levels;
   }

   // Events

   /// <summary>
   /// Called when this user becomes, or is refreshed as, the current user.
   /// </summary>
   public virtual void OnRefreshingAsCurrentUser()
   { }

   public abstract int OnGettingAchivementMask(string name);

   public abstract string OnGettingAchivementName(int mask);

   /// <summary>
   /// Makes a new (empty) level prefs array of this length; the old entries are copied into it.
   /// </summary>
   protected abstract void OnNewLevelPrefs(int newLength);

   protected abstract PersistenceUserLevelPrefs OnNewLevelPrefs();

   protected abstract PersistenceUserLevelPrefs[] OnGettingLevelPrefs();

   /// <summary>
   /// Writes the user's values and its levels (prefix + "Level0.", ...).
   /// </summary>
   public virtual void OnPrefsIsSaving(string prefix)
   {
      PlayerPrefs.SetString(prefix+"LanguageCode", LanguageCode ?? string.Empty);
      SaveInt(prefix+"LastPlayedLevelIndex", LastPlayedLevelIndex);
      SaveInt(prefix+"AchivementsMask", AchivementsMask);
      PersistenceUserLevelPrefs[] levels = OnGettingLevelPrefs();
      SaveInt(prefix+"LevelCount", levels.Length);
      for (int i=0; i<levels.Length; i++)
      {
         if (levels[i] != null)
            levels[i].OnPrefsIsSaving(prefix+"Level"+i+".");
      }
   }

   public virtual void OnPrefsIsLoading(string prefix)
   {
      LanguageCode = PlayerPrefs.GetString(prefix+"LanguageCode", LanguageCode ?? string.Empty);
      LastPlayedLevelIndex = LoadInt(prefix+"LastPlayedLevelIndex", LastPlayedLevelIndex);
      AchivementsMask = LoadInt(prefix+"AchivementsMask", AchivementsMask);
      PersistenceUserLevelPrefs[] levels = MakeLevels(LoadInt(prefix+"LevelCount", 0));
      for (int i=0; i<levels.Length; i++)
         levels[i].OnPrefsIsLoading(prefix+"Level"+i+".");
   }

   // PlayerPrefs helpers: a missing key loads the default given.

   protected void SaveBool(string key, bool value)
   { PlayerPrefs.SetInt(key, value ? 1 : 0); }

   protected void SaveInt(string key, int value)
   { PlayerPrefs.SetInt(key, value); }

   /// <summary>
   /// Saves the values as one comma-separated string.
   /// </summary>
   protected void SaveArray<T>(string key, T[] value)
   {
      string[] texts = new string[value != null ? value.Length : 0];
      for (int i=0; i<texts.Length; i++)
         texts[i] = Convert.ToString(value[i], CultureInfo.InvariantCulture);
      PlayerPrefs.SetString(key, string.Join(",", texts));
   }

   protected bool LoadBool(string key, bool defaultValue)
   { return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0; }

   protected int LoadInt(string key, int defaultValue)
   { return PlayerPrefs.GetInt(key, defaultValue); }

   /// <summary>
   /// Loads values saved by SaveArray; empty when the key is missing.
   /// </summary>
   protected T[] LoadArray<T>(string key)
   {
      string text = PlayerPrefs.GetString(key, string.Empty);
      if (string.IsNullOrEmpty(text))
         return new T[0];
      string[] texts = text.Split(',');
      T[] values = new T[texts.Length];
      for (int i=0; i<texts.Length; i++)
         values[i] = (T)Convert.ChangeType(texts[i], typeof(T), CultureInfo.InvariantCulture);
      return values;
   }
}

} // Union.Common
