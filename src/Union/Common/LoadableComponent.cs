using UnityEngine;

namespace Union.Common
{
/// <summary>
/// Base component of the framework: it loads once (on Awake or on the first LoadComponent call) and
/// tells its subclasses when it is destroyed.
/// </summary>
public class LoadableComponent : MonoBehaviour
{
   // Not serialized: a copy made by Instantiate loads again.
   private bool mIsComponentLoaded = false;

   /// <summary>
   /// Runs OnComponentIsLoading the first time only, however often it is called.
   /// </summary>
   public void LoadComponent()
   {
      if (mIsComponentLoaded)
         return;
      mIsComponentLoaded = true;
      OnComponentIsLoading();
   }

   /// <summary>
   /// Gets the component T of the given component's object, loaded if it is loadable.
   /// </summary>
   public static T LoadComponent<T>(Component component) where T : Component
   {
      if (component == null)
         return null;
      T result = component.GetComponent<T>();
      LoadableComponent loadable = result as LoadableComponent;
      if (loadable != null)
         loadable.LoadComponent();
      return result;
   }

   /// <summary>
   /// Gets every component T of the object and its children (inactive ones too), each loaded.
   /// </summary>
   public static T[] LoadChildren<T>(GameObject parent) where T : Component
   {
      if (parent == null)
         return new T[0];
      T[] results = parent.GetComponentsInChildren<T>(true);
      foreach (T result in results)
      {
         LoadableComponent loadable = result as LoadableComponent;
         if (loadable != null)
            loadable.LoadComponent();
      }
      return results;
   }

   protected virtual void OnComponentIsLoading()
   { }

   protected virtual void OnComponentIsDestroying()
   { }

   protected void Awake()
   {
      LoadComponent();
   }

   protected void OnDestroy()
   {
      // A component that never loaded has nothing to release.
      if (mIsComponentLoaded)
         OnComponentIsDestroying();
   }
}

} // Union.Common
