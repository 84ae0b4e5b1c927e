// Stand-in for the Unity engine: PlayerPrefs kept in $PLAYERPREFS_DIR/PlayerPrefs.xml (else the working folder).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace UnityEngine {
    /// <summary>Values live in memory until Save() (or Application.Quit()) writes the file; a restart reloads it.</summary>
    public static class PlayerPrefs {
        static Dictionary<string, object> s_Values;

        static Dictionary<string, object> Values { get { if (s_Values == null) Load(); return s_Values; } }

        static string FilePath {
            get {
                string dir = Environment.GetEnvironmentVariable("PLAYERPREFS_DIR");
                return Path.Combine(string.IsNullOrEmpty(dir) ? Directory.GetCurrentDirectory() : dir, "PlayerPrefs.xml");
            }
        }

        internal static void Load() {
            s_Values = new Dictionary<string, object>();
            string path = FilePath;
            if (!File.Exists(path)) return;
            try {
                foreach (XElement e in XDocument.Load(path).Root.Elements("pref")) {
                    string key = (string)e.Attribute("key"), type = (string)e.Attribute("type"), v = e.Value;
                    if (type == "int") s_Values[key] = int.Parse(v, CultureInfo.InvariantCulture);
                    else if (type == "float") s_Values[key] = float.Parse(v, CultureInfo.InvariantCulture);
                    else s_Values[key] = v;
                }
            } catch (Exception e) {
                Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
            }
        }

        public static void Save() {
            var root = new XElement("PlayerPrefs");
            foreach (var p in Values) {
                string type = p.Value is int ? "int" : p.Value is float ? "float" : "string";
                string v = p.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(p.Value, CultureInfo.InvariantCulture);
                root.Add(new XElement("pref", new XAttribute("key", p.Key), new XAttribute("type", type), v));
            }
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            new XDocument(root).Save(path);
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
    }
}
