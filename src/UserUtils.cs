/*
 * Maps a per-device user slot index, kept in PlayerPrefs under lastUserIndexKey, to the
 * PlayerPrefs keys for that slot's profile, checksum, name and session data. Each key property
 * reads the stored index, so SetUserIndex must run first for profile reads and writes to reach
 * another slot. WriteProfileOnDevice stores a serialized CurrentUser with its checksum, and
 * ReadProfileFromDevice deserializes only when the two still match.
 */
using UnityEngine;

public class UserUtils 
{
    public const string userSaveKeyPrefix = "currentUser";
    public const string userCheckSumKeyPrefix = "currentUser@";

    public const string userNameKeyPrefix = "currentUserName";
    public const string userNameDefault = "$default$";

    public const string lastUserIndexKey = "lastUserIndex";

    /// <summary>
    /// Resolves to the save key of the stored slot; a missing index (-1) counts as slot 0.
    /// </summary>
    public static string userSaveKey
    {
        get
        {
            var userIndex = PlayerPrefs.GetInt(lastUserIndexKey, -1);
            return GetUserSaveKey(userIndex);
        }
    }
    public static string userCheckSumKey
    {
        get
        {
            var userIndex = PlayerPrefs.GetInt(lastUserIndexKey, -1);
            
            if (userIndex < 0)
                userIndex = 0;

            // Slot 0 uses the bare prefix, while slot n above 0 appends n + 1, e.g. slot 1 gives
            // "currentUser@2", so no key ends in 1.
            if (userIndex > 0)
                return userCheckSumKeyPrefix + (userIndex + 1);
            else
                return userCheckSumKeyPrefix;
        }
    }
    public static string userNameKey
    {
        get
        {
            var userIndex = PlayerPrefs.GetInt(lastUserIndexKey, -1);
            return GetUserNameKey(userIndex);
        }
    }
 

    public static string sessionSaveKey
    {
        get
        {
            var userIndex = PlayerPrefs.GetInt(lastUserIndexKey, -1);
            
            if (userIndex < 0)
                userIndex = 0;
            
            if (userIndex > 0)
                return "lastSession" + (userIndex + 1);
            else
                return "lastSession";
        }
    }
    
    public static string sessionCheckSumKey
    {
        get
        {
            var userIndex = PlayerPrefs.GetInt(lastUserIndexKey, -1);
            
            if (userIndex < 0)
                userIndex = 0;

            if (userIndex > 0)
                return "lastSession@" + (userIndex + 1);
            else
                return "lastSession@";
        }
    }

    /// <summary>
    /// Same clamping and numbering as the key properties, e.g. -1 or 0 gives "currentUser" and 2
    /// gives "currentUser3".
    /// </summary>
    static string GetUserSaveKey(int userIndex)
    {
        if (userIndex < 0)
            userIndex = 0;
        
        if (userIndex > 0)
            return userSaveKeyPrefix + (userIndex + 1);
        else
            return userSaveKeyPrefix;
    }
    
    static string GetUserNameKey(int userIndex)
    {
        if (userIndex < 0)
            userIndex = 0;

        if (userIndex > 0)
            return userNameKeyPrefix + (userIndex + 1);
        else
            return userNameKeyPrefix;
    }

    /// <summary>
    /// Checks only the slot's save key, not its checksum or name.
    /// </summary>
    public static bool HasUser(int userIndex)
    {
        var key = GetUserSaveKey(userIndex);
        return PlayerPrefs.HasKey(key);
    }

    public static void SetUserIndex(int userIndex)
    {
        if (userIndex < 0)
            userIndex = 0;
        
        var prevIndex = PlayerPrefs.GetInt(lastUserIndexKey, -1);
        // An unchanged index skips the disk flush; a stored -1 still differs from a clamped 0, so
        // the first call writes.
        if (prevIndex == userIndex)
            return;
        
        PlayerPrefs.SetInt(lastUserIndexKey, userIndex);
        PlayerPrefs.Save();
    }
    
    public static int GetUserIndex()
    {
        var userIndex = PlayerPrefs.GetInt(lastUserIndexKey, -1);
        
        if (userIndex < 0)
            return 0;
        else
            return userIndex;
    }

    /// <summary>
    /// Returns null when no name was ever stored for the slot.
    /// </summary>
    public static string GetUserName(int userIndex)
    {
        var key = GetUserNameKey(userIndex);
        return PlayerPrefs.GetString(key, null);
    }
    
    public static void SetUserName(int userIndex, string name)
    {
        var key = GetUserNameKey(userIndex);
        // Null or empty names are stored as the "$default$" marker, so a blank name differs from
        // the null that GetUserName returns for no name.
        if (string.IsNullOrEmpty(name))
            name = userNameDefault;

        var prevName = PlayerPrefs.GetString(key, null);
        if (prevName == name) 
            return;
        
        PlayerPrefs.SetString(key, name);
        PlayerPrefs.Save();
    }

    public static void WriteProfileOnDevice(CurrentUser user)
    {
        // The profile is turned into text once, so the stored string and the checksummed string
        // are the same.
        var data = user.Serialize().ToString();
        
        PlayerPrefs.SetString(userSaveKey, data);
        PlayerPrefs.SetString(userCheckSumKey, Yurowm.GameCore.Utils.CheckSum(data).ToString());
        PlayerPrefs.Save();
    }

    public static CurrentUser ReadProfileFromDevice()
    {
        CurrentUser user;
        if (PlayerPrefs.HasKey(userSaveKey))
        {
            var data = PlayerPrefs.GetString(userSaveKey);
            
            var checkSum = PlayerPrefs.GetString(userCheckSumKey);
            // If the stored checksum does not match the stored text, a fresh CurrentUser is
            // returned instead of parsing the XML.
            if (checkSum == Yurowm.GameCore.Utils.CheckSum(data).ToString())
                user = CurrentUser.Deserialize(System.Xml.Linq.XDocument.Parse(data).Root);
            else
                user = new CurrentUser();
        } else
            user = new CurrentUser();

        return user;
    }

    /// <summary>
    /// Deletes the five keys of the current slot only; lastUserIndexKey and other slots stay
    /// untouched.
    /// </summary>
    public static void RemoveProfileFromDevice()
    {
        PlayerPrefs.DeleteKey(userSaveKey);
        PlayerPrefs.DeleteKey(userCheckSumKey);
        PlayerPrefs.DeleteKey(userNameKey);
        PlayerPrefs.DeleteKey(sessionSaveKey);
        PlayerPrefs.DeleteKey(sessionCheckSumKey);
    }
}
