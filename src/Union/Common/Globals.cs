using System;
using UnityEngine;
using Union.Menu;
using Union.Services;
using Union.Visuals;

namespace Union.Common
{
/// <summary>
/// The one global object of a game: it holds the platform and persistence globals (components on
/// the same object or its children) and finds the cameras, the menu transitions and the sign-in.
/// </summary>
public class Globals : LoadableComponent
{
   /// <summary>
   /// The platforms a game can run on.
   /// </summary>
   public enum Platforms
   {
      Windows,
      Mac,
      Linux
   }

   private static Globals mCurrent = null;

   /// <summary>
   /// The Globals object of the world, found even before its Awake; null when there is none.
   /// </summary>
   public static Globals Current
   {
      get
      {
         if (mCurrent == null)
         {
            // Inactive objects too: their components are not awoken yet.
            Globals[] found = FindObjectsOfType<Globals>(true);
            mCurrent = (found.Length > 0) ? found[0] : null;
         }
         return mCurrent;
      }
   }

   /// <summary>
   /// The persistence globals of the Globals object, loaded.
   /// </summary>
   public static PersistenceGlobals PersistenceGlobals
   {
      get { return (Current != null) ? Current.GetLoaded(ref Current.mPersistenceGlobals) : null; }
   }
   private PersistenceGlobals mPersistenceGlobals = null;

   /// <summary>
   /// The platform globals of the Globals object, loaded.
   /// </summary>
   public static PlatformGlobals PlatformGlobals
   {
      get { return (Current != null) ? Current.GetLoaded(ref Current.mPlatformGlobals) : null; }
   }
   private PlatformGlobals mPlatformGlobals = null;

   /// <summary>
   /// The component T of this object or its children (found once), loaded.
   /// </summary>
   private T GetLoaded<T>(ref T component) where T : LoadableComponent
   {
      if (component == null)
         component = GetComponentInChildren<T>(true);
      if (component != null)
         component.LoadComponent();
      return component;
   }

   /// <summary>
   /// The prefs of the persistence globals.
   /// </summary>
   public static PersistencePrefs Prefs
   {
      get { return PersistenceGlobals.CurrentPrefs; }
   }

   /// <summary>
   /// The platform this program runs on.
   /// </summary>
   public static Platforms Platform
   {
      get
      {
         if (OperatingSystem.IsWindows())
            return Platforms.Windows;
         if (OperatingSystem.IsMacOS())
            return Platforms.Mac;
         return Platforms.Linux;
      }
   }

   /// <summary>
   /// The camera component of the main camera (the one tagged MainCamera).
   /// </summary>
   public BaseCamera MainCamera
   {
      get
      {
         Camera camera = Camera.main;
         return camera != null ? camera.GetComponent<BaseCamera>() : null;
      }
   }

   /// <summary>
   /// The global camera (battery saving), added to this object when it has none.
   /// </summary>
   public GlobalCamera GlobalCamera
   {
      get
      {
         if (mGlobalCamera == null)
            mGlobalCamera = GetComponentInChildren<GlobalCamera>(true);
         if (mGlobalCamera == null)
            mGlobalCamera = this.AddOneComponent<GlobalCamera>();
         return mGlobalCamera;
      }
   }
   private GlobalCamera mGlobalCamera = null;

   public TransitionMenuControl TransitionMenuControl
   {
      get
      {
         if (mTransitionMenuControl == null)
            mTransitionMenuControl = new TransitionMenuControl();
         return mTransitionMenuControl;
      }
   }
   private TransitionMenuControl mTransitionMenuControl = null;

   /// <summary>
   /// The sign-in manager of this object or its children; null when the game has none.
   /// </summary>
   public FBManager FBManager
   {
      get { return GetComponentInChildren<FBManager>(true); }
   }

   /// <summary>
   /// Whether debugging output is wanted; nothing asks for it at this level.
   /// </summary>
   public virtual bool OnCheckingDebug()
   {
      return false;
   }

   protected override void OnComponentIsLoading()
   {
      base.OnComponentIsLoading();

      // Loads the platform and persistence globals of this object.
      LoadableComponent.LoadChildren<PlatformGlobals>(gameObject);
      LoadableComponent.LoadChildren<PersistenceGlobals>(gameObject);
   }
}

} // Union.Common
