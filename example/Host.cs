/*
 * Finds static methods by attribute with reflection and drives the program through them. Start
 * resets the player loop, calls the scene-part methods of the named scene in ascending order, then
 * runs a first frame. Frame advances the loop by a fixed 1/30 s and then calls every watcher
 * method. Wait, Click and Drag turn time and mouse input into runs of frames. Run splits a typed
 * line into words and calls the command method whose name matches the first word, passing it the
 * remaining words.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Example
{
    /// <summary>Builds a scene by the parts that name it in a [ScenePart], and runs its frames.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ScenePartAttribute : Attribute
    {
        public readonly string scene;
        /// <summary>
        /// Parts are sorted by this value, lowest first. OrderBy is stable, so parts with equal
        /// values run in the order reflection lists them.
        /// </summary>
        public readonly int order;
        public ScenePartAttribute(string scene, int order = 0)
        {
            this.scene = scene;
            this.order = order;
        }
    }

    /// <summary>A typed command: `name args...`; the method takes the words after the name.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
        /// <summary>
        /// Compared exactly (case-sensitive) with the first word of a typed line.
        /// </summary>
        public readonly string name;
        public readonly string help;
        public CommandAttribute(string name, string help)
        {
            this.name = name;
            this.help = help;
        }
    }

    /// <summary>Called after every frame, to print what the game did.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class WatcherAttribute : Attribute { }

    public static class Host
    {
        /// <summary>
        /// Thirty frames make one second of game time, so Wait(1) runs 30 frames.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        /// <summary>
        /// Scans every type in this assembly for static methods, public or not, that carry T. The
        /// query is lazy, so the reflection runs again on each enumeration.
        /// </summary>
        static IEnumerable<MethodInfo> Methods<T>() where T : Attribute
        {
            return typeof(Host).Assembly.GetTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(m => m.GetCustomAttribute<T>() != null);
        }

        /// <summary>A fresh start of the program with the named scene, as Unity loads a scene.</summary>
        public static void Start(string scene)
        {
            // The loop is reset before any part runs; the restart command also comes through here.
            PlayerLoop.Reset();
            // For the game scene this gives Framework (0), KitScene (10, 11, 12), ClickScene (20)
            // and DialogueScene (50), in that order.
            var parts = Methods<ScenePartAttribute>()
                .Where(m => m.GetCustomAttribute<ScenePartAttribute>().scene == scene)
                .OrderBy(m => m.GetCustomAttribute<ScenePartAttribute>().order)
                .ToList();
            // A scene name that no part carries, such as a misspelt command-line argument, stops
            // the start here.
            if (parts.Count == 0)
                throw new ArgumentException("No scene named '" + scene + "'");
            // Parts are static and parameterless, so they are invoked with no target and no
            // arguments.
            foreach (var part in parts)
                part.Invoke(null, null);
            // The first frame also runs the watchers once, before the first command is read.
            Frame();
        }

        /// <summary>
        /// Filled on the first Frame call and kept for the rest of the process, including across
        /// later Start calls.
        /// </summary>
        static List<MethodInfo> watchers;

        /// <summary>Runs one frame, then the watchers.</summary>
        public static void Frame()
        {
            PlayerLoop.Frame(FrameTime);
            if (watchers == null)
                watchers = Methods<WatcherAttribute>().ToList();
            foreach (var watcher in watchers)
                watcher.Invoke(null, null);
        }

        /// <summary>Runs frames for the given seconds of game time.</summary>
        public static void Wait(float seconds)
        {
            // The frame count rounds up: 1 s gives 30 frames and 0.05 s gives ceil(1.5) = 2. Zero
            // or negative seconds run no frames.
            for (int i = 0, frames = Mathf.CeilToInt(seconds / FrameTime); i < frames; i++)
                Frame();
        }

        /// <summary>Press and release of the mouse at a screen point, a frame each.</summary>
        public static void Click(Vector2 screen)
        {
            Input.mousePosition = screen;
            // Press and release fall on separate frames, so the game sees the button down in one
            // frame and up in the next.
            Input.SetMouseButton(0, true);
            Frame();
            Input.SetMouseButton(0, false);
            Frame();
        }

        /// <summary>Press at one screen point, move to the other in steps, release there.</summary>
        public static void Drag(Vector2 from, Vector2 to)
        {
            // A drag takes 7 frames: one to press, five moves at 20%, 40% … 100% of the way, and
            // one to release at `to`.
            const int steps = 5;
            Input.mousePosition = from;
            Input.SetMouseButton(0, true);
            Frame();
            for (int i = 1; i <= steps; i++)
            {
                Input.mousePosition = Vector2.Lerp(from, to, (float) i / steps);
                Frame();
            }
            Input.SetMouseButton(0, false);
            Frame();
        }

        /// <summary>Runs one typed line.</summary>
        public static void Run(string line)
        {
            // A null separator splits on any whitespace. Program passes only trimmed, non-empty
            // lines, so words[0] exists.
            string[] words = line.Split((char[]) null, StringSplitOptions.RemoveEmptyEntries);
            var command = Methods<CommandAttribute>()
                .FirstOrDefault(m => m.GetCustomAttribute<CommandAttribute>().name == words[0]);
            if (command == null)
            {
                Console.WriteLine("Unknown command '" + words[0] + "'. Type `help`.");
                return;
            }
            try
            {
                // The remaining words go in as the single string[] parameter. A missing argument
                // or a bad number inside the command arrives wrapped in TargetInvocationException,
                // is printed, and leaves the input loop running.
                command.Invoke(null, new object[] { words.Skip(1).ToArray() });
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine("Error: " + e.InnerException.Message);
            }
        }

        /// <summary>
        /// A part with no body, so Start("empty") passes the zero-parts check and builds nothing.
        /// </summary>
        [ScenePart("empty")]
        static void Empty() { }

        [Command("help", "help: lists the commands")]
        static void Help(string[] args)
        {
            // Commands are listed alphabetically by name; each line is the help text.
            foreach (var m in Methods<CommandAttribute>().OrderBy(m => m.GetCustomAttribute<CommandAttribute>().name))
                Console.WriteLine("  " + m.GetCustomAttribute<CommandAttribute>().help);
        }

        [Command("wait", "wait seconds: runs the game for that long")]
        static void WaitCommand(string[] args)
        {
            // Invariant culture makes "0.5" parse the same in every locale.
            Wait(float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture));
        }

        [Command("click", "click x y: presses and releases the mouse at a screen point (pixels)")]
        static void ClickCommand(string[] args)
        {
            Click(new Vector2(float.Parse(args[0]), float.Parse(args[1])));
        }

        [Command("key", "key name: presses and releases a key (a KeyCode name, e.g. Escape)")]
        static void KeyCommand(string[] args)
        {
            // Case is ignored, so "escape" names KeyCode.Escape. The key is held for one frame and
            // released on the next.
            var key = (KeyCode) Enum.Parse(typeof(KeyCode), args[0], true);
            Input.SetKey(key, true);
            Frame();
            Input.SetKey(key, false);
            Frame();
        }
    }
}
