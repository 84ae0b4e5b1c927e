using System;
using UnityEngine;

namespace Union.Common
{
/// <summary>
/// The saved prefs of a game: its users and its levels, made through the On* hooks. Saving writes
/// every value to PlayerPrefs under "Prefs." + the names of the items.
/// </summary>
[Serializable]
public abstract class PersistencePrefs
{
   /// <summary>
   /// Prefix of the PlayerPrefs keys of the prefs.
   /// </summary>
   internal const string Prefix = "Prefs.";

   [NonSerialized]
   private bool mIsDirty = false;

   public PersistenceUserPrefs DefaultUser
   {
      get { return OnGettingDefaultUser(); }
   }

   /// <summary>
   /// The current user: the first of the users.
   /// </summary>
   public PersistenceUserPrefs CurrentUser
   {
      get { return Users[0]; }
   }

   /// <summary>
   /// The users; there is always one, the default user unless the game set another.
   /// </summary>
   public PersistenceUserPrefs[] Users
   {
      get
      {
         PersistenceUserPrefs[] users = OnGettingUsers();
         if (users.Length < 1)
         {
            OnNewUserPrefs(1);
            users = CopyInto(users, OnGettingUsers());
         }
         if (users[0] == null)
            users[0] = DefaultUser;
         return users;
      }
   }

   public PersistenceLevelPrefs[] Levels
   {
      get { return OnGettingLevel(); }
   }

   internal bool IsDirty
   {
      get { return mIsDirty; }
   }

   /// <summary>
   /// Marks the prefs as changed: the persistence globals write them at the end of the frame.
   /// </summary>
   public void SetDirty()
   {
      mIsDirty = true;
   }

   /// <summary>
   /// Writes the prefs to PlayerPrefs and saves PlayerPrefs at once.
   /// </summary>
   public void SaveForced()
   {
      OnPrefsIsSaving(Prefix);
      PlayerPrefs.Save();
      mIsDirty = false;
   }

   /// <summary>
   /// The prefs of the level of this index, made (with the ones before) when new.
   /// </summary>
   internal PersistenceLevelPrefs GetLevel(int index)
   {
      return MakeLevels(index+1)[index];
   }

   private PersistenceLevelPrefs[] MakeLevels(int count)
   {
      PersistenceLevelPrefs[] levels = OnGettingLevel();
      if (levels.Length < count)
      {
         OnNewLevelPrefs(count);
         levels = CopyInto(levels, OnGettingLevel());
      }
      for (int i=0; i<levels.Length; i++)
      {
         if (levels[i] == null)
            levels[i] = OnNewLevelPrefs();
      }
      return levels;
   }

   /// <summary>
   /// Copies the old entries into the array a hook has just made, and returns it.
   /// </summary>
   internal static T[] CopyInto<T>(T[] oldArray, T[] newArray)
   {
      if ((oldArray != null) && (oldArray != newArray))
         Array.Copy(oldArray, newArray, Math.Min(oldArray.Length, newArray.Length));
      return newArray;
   }

   // Events

   protected abstract PersistenceUserPrefs OnGettingDefaultUser();

   /// <summary>
   /// Makes a new (empty) users array of this length; the old entries are copied into it.
   /// </summary>
   protected abstract void OnNewUserPrefs(int newLength);

   protected abstract PersistenceUserPrefs[] OnGettingUsers();

   /// <summary>
   /// Makes a new (empty) levels array of this length; the old entries are copied into it.
   /// </summary>
   protected abstract void OnNewLevelPrefs(int newLength);

   protected abstract PersistenceLevelPrefs OnNewLevelPrefs();

   protected abstract PersistenceLevelPrefs[] OnGettingLevel();

   /// <summary>
   /// Writes the users (prefix + "User0.") and the levels (prefix + "Level0.", ...).
   /// </summary>
   public virtual void OnPrefsIsSaving(string prefix)
   {
      PersistenceUserPrefs[] users = Users;
      for (int i=0; i<users.Length; i++)
      {
         if (users[i] != null)
            users[i].OnPrefsIsSaving(prefix+"User"+i+".");
      }
      PersistenceLevelPrefs[] levels = Levels;
      PlayerPrefs.SetInt(prefix+"LevelCount", levels.Length);
      for (int i=0; i<levels.Length; i++)
      {
         if (levels[i] != null)
            levels[i].OnPrefsIsSaving(prefix+"Level"+i+".");
      }
   }

   public virtual void OnPrefsIsLoading(string prefix)
   {
      PersistenceUserPrefs[] users = Users;
      for (int i=0; i<users.Length; i++)
      {
         if (users[i] != null)
            users[i].OnPrefsIsLoading(prefix+"User"+i+".");
      }
      PersistenceLevelPrefs[] levels = MakeLevels(PlayerPrefs.GetInt(prefix+"LevelCount", 0));
      for (int i=0; i<levels.Length; i++)
         levels[i].OnPrefsIsLoading(prefix+"Level"+i+".");
   }
}

} // Union.Common
