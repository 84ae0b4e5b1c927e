using System;
using UnityEngine;
using Union.Session;

namespace Union.Common
{
/// <summary>
/// Persistence of a game, a component of the Globals object: the prefs (saved in PlayerPrefs), the
/// language, the screen mode, the level sources (children of this object), the purchases and the
/// music.
/// </summary>
public abstract class PersistenceGlobals : LoadableComponent
{
   private const string IsFullscreenSetKey = "Globals.IsFullscreenSet";

   // Current values

   public static PersistencePrefs CurrentPrefs
   {
      get { return Globals.PersistenceGlobals.Prefs; }
   }

   public static PersistenceUserPrefs CurrentUserPrefs
   {
      get { return CurrentPrefs.CurrentUser; }
   }

   /// <summary>
   /// The current user's prefs of the current level (made, with the level's prefs, when new).
   /// </summary>
   public static PersistenceUserLevelPrefs CurrentUserLevelPrefs
   {
      get
      {
         int index = CurrentLevelIndex;
         CurrentPrefs.GetLevel(index);
         return CurrentUserPrefs.GetLevel(index);
      }
   }

   /// <summary>
   /// The level source of the current level; null when this object has none.
   /// </summary>
   public static SessionLevelSource CurrentLevelSource
   {
      get
      {
         SessionLevelSource[] sources = Globals.PersistenceGlobals.LevelSources;
         return sources.Length > 0 ? sources[CurrentLevelIndex] : null;
      }
   }

   /// <summary>
   /// The current user's last played level, kept within the level sources.
   /// </summary>
   public static int CurrentLevelIndex
   {
      get
      {
         int index = CurrentUserPrefs.LastPlayedLevelIndex;
         int count = Globals.PersistenceGlobals.LevelSources.Length;
         if (index >= count)
            index = count-1;
         return Math.Max(0, index);
      }
   }

   /// <summary>
   /// Whether the screen is fullscreen: as set, else as the screen is.
   /// </summary>
   public static bool IsFullscreen
   {
      get
      {
         int isFullscreenSet = Globals.PersistenceGlobals.IsFullscreenSet;
         return isFullscreenSet < 0 ? Screen.fullScreen : isFullscreenSet != 0;
      }
   }

   /// <summary>
   /// The screen mode chosen: 1 fullscreen, 0 windowed, -1 not chosen. Saved with the prefs.
   /// </summary>
   public int IsFullscreenSet
   {
      get { return mIsFullscreenSet; }
      set
      {
         mIsFullscreenSet = value;
         PlayerPrefs.SetInt(IsFullscreenSetKey, value);
      }
   }
   private int mIsFullscreenSet = -1;

   /// <summary>
   /// Applies the chosen screen mode to the screen.
   /// </summary>
   public void RefreshScreen()
   {
      if (mIsFullscreenSet >= 0)
         Screen.fullScreen = mIsFullscreenSet != 0;
   }

   /// <summary>
   /// The current user's language; the first available one until a user chooses.
   /// </summary>
   public string LanguageCode
   {
      get
      {
         PersistenceUserPrefs user = Prefs.CurrentUser;
         if (string.IsNullOrEmpty(user.LanguageCode))
         {
            string[] codes = GetAvailableLanguageCodes();
            if (codes.Length > 0)
               user.LanguageCode = codes[0];
         }
         return user.LanguageCode;
      }
      set { Prefs.CurrentUser.LanguageCode = value; }
   }

   /// <summary>
   /// The languages of the language table (see Toolkit.FormatWithTags).
   /// </summary>
   public string[] GetAvailableLanguageCodes()
   {
      return Toolkit.GetLanguageCodes();
   }

   private PersistencePrefs Prefs
   {
      get
      {
         LoadComponent();
         return OnGettingPrefs();
      }
   }

   private SessionLevelSource[] LevelSources
   {
      get { return GetComponentsInChildren<SessionLevelSource>(true); }
   }

   // Purchases

   /// <summary>
   /// Completes a paid purchase (the store calls this): the product with this ID is handed to
   /// OnPurchaserProductIsPurchased. False when no product has it or the product is not fulfilled.
   /// </summary>
   public bool CompletePurchase(string productID)
   {
      PersistencePurchaserProduct[] products = OnGettingPurchaserProducts();
      if (products == null)
         return false;
      foreach (PersistencePurchaserProduct product in products)
      {
         if ((product != null) && (product.ID == productID))
            return OnPurchaserProductIsPurchased(product);
      }
      return false;
   }

   // Music: plain holders over an AudioSource of this object.

   public string CurrentMusic
   { get; private set; }

   private AudioSource mMusicAudio = null;
   private float mMusicStartTime = 0.0f;

   public void PlayMusic(string musicName)
   {
      if (string.IsNullOrEmpty(musicName))
         return;
      // The music playing goes on.
      if ((musicName == CurrentMusic) && IsMusicPlaying(true))
         return;
      if (mMusicAudio == null)
         mMusicAudio = this.AddOneComponent<AudioSource>();
      mMusicAudio.Play();
      CurrentMusic = musicName;
      mMusicStartTime = Time.unscaledTime;
   }

   public void StopMusic()
   {
      if (mMusicAudio != null)
         mMusicAudio.Stop();
      CurrentMusic = null;
   }

   /// <summary>
   /// Music starts at once here: it never fades nor loads.
   /// </summary>
   public bool IsMusicFadingOrLoading()
   {
      return false;
   }

   /// <summary>
   /// Whether a music is on; with isAudible, whether its audio plays too.
   /// </summary>
   public bool IsMusicPlaying(bool isAudible)
   {
      if (string.IsNullOrEmpty(CurrentMusic))
         return false;
      if (!isAudible)
         return true;
      return (mMusicAudio != null) && mMusicAudio.isPlaying;
   }

   public AudioSource GetCurrentMusicAudio()
   {
      return string.IsNullOrEmpty(CurrentMusic) ? null : mMusicAudio;
   }

   public float GetMusicPlayTime()
   {
      return IsMusicPlaying(false) ? Time.unscaledTime - mMusicStartTime : 0.0f;
   }

   public float GetMusicPlayLength()
   {
      return ((mMusicAudio != null) && (mMusicAudio.clip != null)) ? mMusicAudio.clip.length : 0.0f;
   }

   // Events

   /// <summary>
   /// The prefs of the game, the same object every time.
   /// </summary>
   public abstract PersistencePrefs OnGettingPrefs();

   /// <summary>
   /// The products that can be bought; may be null.
   /// </summary>
   protected abstract PersistencePurchaserProduct[] OnGettingPurchaserProducts();

   /// <summary>
   /// Fulfils a purchased product; products the game does not know are not fulfilled.
   /// </summary>
   protected virtual bool OnPurchaserProductIsPurchased(PersistencePurchaserProduct product)
   {
      Debug.Log("Purchased product not fulfilled:" + (product != null ? product.ID : null));
      return false;
   }

   /// <summary>
   /// Loads the prefs and the screen mode, and refreshes the current user.
   /// </summary>
   protected override void OnComponentIsLoading()
   {
      base.OnComponentIsLoading();

      PersistencePrefs prefs = OnGettingPrefs();
      prefs.OnPrefsIsLoading(PersistencePrefs.Prefix);
      mIsFullscreenSet = PlayerPrefs.GetInt(IsFullscreenSetKey, -1);
      RefreshScreen();
      prefs.CurrentUser.OnRefreshingAsCurrentUser();
   }

   protected void LateUpdate()
   {
      // Dirty prefs are written once a frame.
      PersistencePrefs prefs = OnGettingPrefs();
      if (prefs.IsDirty)
         prefs.SaveForced();
   }
}

} // Union.Common
