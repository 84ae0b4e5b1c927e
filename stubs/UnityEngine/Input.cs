// Stand-in for the Unity engine: input set by the host, the screen and the cursor.
using System.Collections.Generic;

namespace UnityEngine {
    /// <summary>Mouse and keys as the host sets them; Down/Up hold for the one next frame.</summary>
    public static class Input {
        static readonly HashSet<int> s_Held = new HashSet<int>(), s_NextDown = new HashSet<int>(), s_NextUp = new HashSet<int>();
        static readonly HashSet<int> s_Down = new HashSet<int>(), s_Up = new HashSet<int>();
        const int MouseBase = 1 << 20;

        public static Vector3 mousePosition { get; set; }

        /// <summary>Host: presses or releases a mouse button (0 left, 1 right, 2 middle).</summary>
        public static void SetMouseButton(int button, bool down) { Set(MouseBase + button, down); }
        /// <summary>Host: presses or releases a key.</summary>
        public static void SetKey(KeyCode key, bool down) { Set((int)key, down); }

        static void Set(int code, bool down) {
            if (down == s_Held.Contains(code)) return;
            if (down) { s_Held.Add(code); s_NextDown.Add(code); } else { s_Held.Remove(code); s_NextUp.Add(code); }
        }

        public static bool GetMouseButton(int button) { return s_Held.Contains(MouseBase + button) || s_Down.Contains(MouseBase + button); }
        public static bool GetMouseButtonDown(int button) { return s_Down.Contains(MouseBase + button); }
        public static bool GetMouseButtonUp(int button) { return s_Up.Contains(MouseBase + button); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains((int)key); }

        internal static void BeginFrame() {
            s_Down.Clear(); s_Up.Clear();
            s_Down.UnionWith(s_NextDown); s_Up.UnionWith(s_NextUp);
            s_NextDown.Clear(); s_NextUp.Clear();
        }
        internal static void EndFrame() { s_Down.Clear(); s_Up.Clear(); }
        internal static void Reset() { s_Held.Clear(); s_NextDown.Clear(); s_NextUp.Clear(); EndFrame(); mousePosition = Vector3.zero; }
    }

    /// <summary>
    /// Only part of Unity's KeyCode members are declared here.
    /// </summary>
    public enum KeyCode {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1, Mouse2
    }

    /// <summary>Screen size in pixels, 1920x1080 unless the host sets it.</summary>
    public static class Screen {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        /// <summary>
        /// Width and height change at once here, while in Unity the resolution switch takes effect
        /// only when the current frame has finished.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
        internal static void Reset() { SetResolution(1920, 1080, true); Cursor.visible = true; }
    }

    public static class Cursor {
        public static bool visible { get; set; } = true;
    }
}
