using UnityEngine;

namespace Union.Common
{
/// <summary>
/// Base of a game scene: its Start begins, loads and starts the scene through the hooks, in this
/// order, and every frame it is updated.
/// </summary>
public class Scene : LoadableComponent
{
   /// <summary>
   /// Whether the game is paused (time is stopped).
   /// </summary>
   public bool IsPaused
   {
      get { return Time.timeScale <= 0.0f; }
   }

   protected virtual void OnSceneIsBeginingOnStart()
   { }

   protected virtual void OnSceneIsLoadingOnStart()
   { }

   protected virtual void OnSceneIsStarted()
   { }

   protected virtual void OnSceneIsUpdating()
   { }

   protected void Start()
   {
      OnSceneIsBeginingOnStart();
      OnSceneIsLoadingOnStart();
      OnSceneIsStarted();
   }

   protected void Update()
   {
      OnSceneIsUpdating();
   }
}

} // Union.Common
