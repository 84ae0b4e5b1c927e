using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Union.Common
{
/// <summary>
/// Helpers of the framework: objects and components, angles and ratios, and texts with tags.
/// </summary>
public static class Toolkit
{
// Texts with tags

   public const string SplitCharBegin = "{";
   public const string SplitCharEnd = "}";
   public const string TagPrefix_Language = "lang:";

   /// <summary>
   /// Replaces each "{lang:key}" by the key's text in the current language (else in the first
   /// language, else the key itself); other tags stay as they are.
   /// </summary>
   public static string FormatWithTags(this string text)
   {
      if (string.IsNullOrEmpty(text))
         return text;
      StringBuilder result = new StringBuilder();
      int index = 0;
      while (true)
      {
         int begin = text.IndexOf(SplitCharBegin, index, StringComparison.Ordinal);
         int end = (begin < 0) ? -1 : text.IndexOf(SplitCharEnd, begin+1, StringComparison.Ordinal);
         if (end < 0)
         {
            result.Append(text, index, text.Length-index);
            return result.ToString();
         }
         result.Append(text, index, begin-index);
         string tag = text.Substring(begin+1, end-begin-1);
         if (tag.StartsWith(TagPrefix_Language, StringComparison.Ordinal))
            result.Append(GetLanguageText(tag.Substring(TagPrefix_Language.Length)));
         else
            result.Append(text, begin, end-begin+1);
         index = end+1;
      }
   }

   // The language table is the text file Resources/Languages: a "[code]" line begins a language,
   // "key=text" lines follow; lines beginning with "#" are comments.
   private static List<string> languageCodes = null;
   private static Dictionary<string, Dictionary<string, string>> languageTexts = null;

   private static void LoadLanguages()
   {
      if (languageCodes != null)
         return;
      languageCodes = new List<string>();
      languageTexts = new Dictionary<string, Dictionary<string, string>>();
      TextAsset table = Resources.Load<TextAsset>("Languages");
      if (table == null)
         return;
      Dictionary<string, string> texts = null;
      foreach (string tableLine in table.text.Split('\n'))
      {
         string line = tableLine.Trim();
         if ((line.Length == 0) || line.StartsWith("#"))
            continue;
         if (line.StartsWith("[") && line.EndsWith("]"))
         {
            string code = line.Substring(1, line.Length-2);
            texts = new Dictionary<string, string>();
            languageCodes.Add(code);
            languageTexts[code] = texts;
            continue;
         }
         int split = line.IndexOf('=');
         if ((texts != null) && (split > 0))
            texts[line.Substring(0, split).Trim()] = line.Substring(split+1).Trim();
      }
   }

   /// <summary>
   /// The codes of the language table, in its order.
   /// </summary>
   internal static string[] GetLanguageCodes()
   {
      LoadLanguages();
      return languageCodes.ToArray();
   }

   private static string GetLanguageText(string key)
   {
      LoadLanguages();
      if (languageCodes.Count <= 0)
         return key;
      PersistenceGlobals persistenceGlobals = (Globals.Current != null) ? Globals.PersistenceGlobals : null;
      string code = (persistenceGlobals != null) ? persistenceGlobals.LanguageCode : null;
      Dictionary<string, string> texts;
      string text;
      if ((code != null) && languageTexts.TryGetValue(code, out texts) && texts.TryGetValue(key, out text))
         return text;
      if (languageTexts[languageCodes[0]].TryGetValue(key, out text))
         return text;
      return key;
   }

// Numbers

   /// <summary>
   /// Seconds since 1970-01-01 (UTC).
   /// </summary>
   public static double CurrentDateTime
   {
      get { return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds; }
   }

   public static int BitCount(int value)
   {
      return System.Numerics.BitOperations.PopCount((uint)value);
   }

   /// <summary>
   /// The angle within [0, 360).
   /// </summary>
   public static float GetAngle360(float angle)
   {
      angle %= 360.0f;
      return (angle < 0.0f) ? angle+360.0f : angle;
   }

   /// <summary>
   /// The angle within (-180, 180].
   /// </summary>
   public static float GetAngle180(float angle)
   {
      angle = GetAngle360(angle);
      return (angle > 180.0f) ? angle-360.0f : angle;
   }

   /// <summary>
   /// A smooth pulse over each loop: 0 at its start, 1 in its middle, 0 at its end.
   /// </summary>
   public static float GetLoopRatio(this float time, float loopTime)
   {
      if (loopTime <= 0.0f)
         return 0.0f;
      float ratio = (time % loopTime)/loopTime;
      return 0.5f - 0.5f*Mathf.Cos(ratio*2.0f*Mathf.PI);
   }

   /// <summary>
   /// Eases a ratio in and out (smoothstep), clamped to [0, 1].
   /// </summary>
   public static float GetSmoothRatio(this float ratio)
   {
      if (!(ratio > 0.0f))
         return 0.0f;
      if (ratio >= 1.0f)
         return 1.0f;
      return ratio*ratio*(3.0f - 2.0f*ratio);
   }

   /// <summary>
   /// Shuffles the list deep times.
   /// </summary>
   public static void ShuffleList<T>(List<T> list, int deep)
   {
      for (int pass=0; pass<deep; pass++)
      {
         for (int i=list.Count-1; i>0; i--)
         {
            int j = UnityEngine.Random.Range(0, i+1);
            T item = list[i];
            list[i] = list[j];
            list[j] = item;
         }
      }
   }

// Objects and components

   /// <summary>
   /// The component T of the object, added when it has none.
   /// </summary>
   public static T AddOneComponent<T>(this GameObject gameObject) where T : Component
   {
      T component = gameObject.GetComponent<T>();
      return (component != null) ? component : gameObject.AddComponent<T>();
   }

   public static T AddOneComponent<T>(this Component component) where T : Component
   {
      return component.gameObject.AddOneComponent<T>();
   }

   /// <summary>
   /// A new object of this name under the parent, with a component T.
   /// </summary>
   public static T CreateObject<T>(string name, Transform parent, bool worldPositionStays) where T : Component
   {
      GameObject gameObject = new GameObject(name);
      if (parent != null)
         gameObject.transform.SetParent(parent, worldPositionStays);
      return gameObject.AddOneComponent<T>();
   }

   /// <summary>
   /// Destroys the object (the whole object of a component); returns null for the caller's reference.
   /// </summary>
   public static T Destroy<T>(this T obj) where T : Object
   {
      if (obj == null)
         return null;
      Component component = obj as Component;
      Object.Destroy((component != null) ? component.gameObject : obj);
      return null;
   }

   /// <summary>
   /// Destroys the component only.
   /// </summary>
   public static void DestroyComponent<T>(T component) where T : Component
   {
      if (component != null)
         Object.Destroy(component);
   }

   public static void DestroyChildren(this Component component)
   {
      if (component != null)
         component.gameObject.DestroyChildren();
   }

   public static void DestroyChildren(this GameObject gameObject)
   {
      if (gameObject == null)
         return;
      Transform transform = gameObject.transform;
      for (int i=transform.childCount-1; i>=0; i--)
         Object.Destroy(transform.GetChild(i).gameObject);
   }

   /// <summary>
   /// Destroys the direct children that have a component T.
   /// </summary>
   public static void DestroyChildren<T>(this Component component) where T : Component
   {
      if (component == null)
         return;
      foreach (T child in component.GetDirectChildren<T>(true))
         Object.Destroy(child.gameObject);
   }

   /// <summary>
   /// The first component T of the children named so (direct children only unless recursive).
   /// </summary>
   public static T FindChild<T>(Transform parent, string name, bool isIncludingInactive, bool isRecursive) where T : Component
   {
      if (parent == null)
         return null;
      for (int i=0; i<parent.childCount; i++)
      {
         Transform child = parent.GetChild(i);
         if (!isIncludingInactive && !child.gameObject.activeInHierarchy)
            continue;
         if (child.name == name)
         {
            T component = child.GetComponent<T>();
            if (component != null)
               return component;
         }
         if (isRecursive)
         {
            T component = FindChild<T>(child, name, isIncludingInactive, true);
            if (component != null)
               return component;
         }
      }
      return null;
   }

   /// <summary>
   /// The component T of this object or of its nearest parent having one.
   /// </summary>
   public static T GetAnyParent<T>(this Component component) where T : Component
   {
      return (component != null) ? GetAnyParent<T>(component.gameObject) : null;
   }

   public static T GetAnyParent<T>(GameObject gameObject) where T : Component
   {
      for (Transform transform = (gameObject != null) ? gameObject.transform : null; transform != null; transform = transform.parent)
      {
         T component = transform.GetComponent<T>();
         if (component != null)
            return component;
      }
      return null;
   }

   /// <summary>
   /// The first direct child with a component T.
   /// </summary>
   public static T GetDirectChild<T>(Component parent) where T : Component
   {
      T[] children = GetDirectChildren<T>(parent, true);
      return (children.Length > 0) ? children[0] : null;
   }

   /// <summary>
   /// The components T of the direct children, in their order (and of the parent itself first when
   /// asked).
   /// </summary>
   public static T[] GetDirectChildren<T>(this Component parent, bool isIncludingInactive, bool isIncludingParent = false) where T : Component
   {
      return (parent != null) ? parent.gameObject.GetDirectChildren<T>(isIncludingInactive, isIncludingParent) : new T[0];
   }

   public static T[] GetDirectChildren<T>(this GameObject parent, bool isIncludingInactive, bool isIncludingParent = false) where T : Component
   {
      List<T> results = new List<T>();
      if (parent == null)
         return results.ToArray();
      if (isIncludingParent)
      {
         T component = parent.GetComponent<T>();
         if (component != null)
            results.Add(component);
      }
      Transform transform = parent.transform;
      for (int i=0; i<transform.childCount; i++)
      {
         Transform child = transform.GetChild(i);
         if (!isIncludingInactive && !child.gameObject.activeInHierarchy)
            continue;
         T component = child.GetComponent<T>();
         if (component != null)
            results.Add(component);
      }
      return results.ToArray();
   }

   /// <summary>
   /// A copy of the component's object under the parent; returns the copy's component.
   /// </summary>
   public static T Instantiate<T>(this T original, Transform parent, bool worldPositionStays = false) where T : Component
   {
      if (original == null)
         return null;
      return Object.Instantiate<T>(original, parent, worldPositionStays);
   }

   /// <summary>
   /// A copy of the object under the parent, keeping the original's name when asked.
   /// </summary>
   public static GameObject Instantiate(this GameObject original, Transform parent, bool worldPositionStays, bool isKeepingName)
   {
      if (original == null)
         return null;
      GameObject copy = Object.Instantiate<GameObject>(original, parent, worldPositionStays);
      if (isKeepingName)
         copy.name = original.name;
      return copy;
   }

   /// <summary>
   /// Instantiate, then loads every loadable component of the copy.
   /// </summary>
   public static T InstantiateAndLoad<T>(this T original, Transform parent, bool worldPositionStays = false, bool isKeepingName = false) where T : Component
   {
      T copy = Toolkit.Instantiate<T>(original, parent, worldPositionStays);
      if (copy == null)
         return null;
      if (isKeepingName)
         copy.name = original.name;
      LoadableComponent.LoadChildren<LoadableComponent>(copy.gameObject);
      return copy;
   }
}

} // Union.Common
