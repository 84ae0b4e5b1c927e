// Stand-in for the Unity engine: Resources and TextAsset, read from AppContext.BaseDirectory/Resources.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
    public class TextAsset : Object {
        readonly string m_Text;
        public TextAsset(string text) { m_Text = text ?? ""; }
        public string text { get { return m_Text; } }
    }

    /// <summary>Loads text assets: Resources/&lt;path&gt;.* beside the program (src/Resources is copied there).</summary>
    public static class Resources {
        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        static TextAsset Read(string file) {
            return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }

        public static T Load<T>(string path) where T : Object {
            // In this stub, any T that a TextAsset cannot be assigned to gives null, so a sprite,
            // texture or prefab is never found. Unity loads assets of any type from Resources
            // folders.
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
            string full = Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar));
            string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (string file in Directory.GetFiles(dir, stem + ".*"))
                if (Path.GetFileNameWithoutExtension(file) == stem && !file.EndsWith(".meta")) return Read(file) as T;
            return null;
        }

        /// <summary>Every text asset in the folder and its subfolders, ordered by path.</summary>
        public static T[] LoadAll<T>(string path) where T : Object {
            var list = new List<T>();
            string dir = Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar));
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir)) {
                string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files) if (!file.EndsWith(".meta")) list.Add((T)(Object)Read(file));
            }
            return list.ToArray();
        }
    }
}
