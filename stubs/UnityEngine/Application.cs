// Stand-in for the Unity engine: Application, Debug logging and SystemInfo of the running machine.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine {
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public static class Application {
        public static event LogCallback logMessageReceived;
        /// <summary>Host: set by Quit(); the host ends its loop.</summary>
        public static bool quitRequested;

        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Always false in this stub, unlike Unity, which gives true on phone and tablet players.
        /// </summary>
        public static bool isMobilePlatform { get { return false; } }
        /// <summary>
        /// Taken from the entry assembly's name, or "Game" when there is no entry assembly; Unity
        /// gives the product name set in the player settings instead.
        /// </summary>
        public static string productName { get { return Assembly.GetEntryAssembly()?.GetName().Name ?? "Game"; } }
        /// <summary>
        /// The entry assembly's version cut to three parts, or "1.0.0" when there is none; Unity
        /// gives the version set in the player settings instead.
        /// </summary>
        public static string version { get { return Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3) ?? "1.0.0"; } }

        /// <summary>Asks the host to end; PlayerPrefs are written, as Unity does on quitting.</summary>
        public static void Quit() { PlayerPrefs.Save(); quitRequested = true; }
        /// <summary>
        /// Only prints the URL to the console, unlike Unity, which opens it with the system's
        /// handler, such as the web browser.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

        internal static void Log(string condition, string stackTrace, LogType type) {
            if (type == LogType.Log) Console.WriteLine(condition);
            else Console.Error.WriteLine(type + ": " + condition + (type == LogType.Exception ? "\n" + stackTrace : ""));
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
        internal static void Reset() { logMessageReceived = null; quitRequested = false; targetFrameRate = -1; }
    }

    public static class Debug {
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
        static string Trace() { return Environment.StackTrace; }
        public static void Log(object message) { Application.Log(Text(message), Trace(), LogType.Log); }
        public static void LogWarning(object message) { Application.Log(Text(message), Trace(), LogType.Warning); }
        public static void LogError(object message) { Application.Log(Text(message), Trace(), LogType.Error); }
        public static void LogException(Exception exception) { Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception); }
    }

    public enum DeviceType { Desktop = 3 }
    public enum NPOTSupport { None = 0 }

    /// <summary>The running machine, read from the runtime; no graphics device is used, so graphics values are those of Unity's null device.</summary>
    public static class SystemInfo {
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static string processorType {
            get {
                try {
                    if (File.Exists("/proc/cpuinfo"))
                        foreach (string line in File.ReadLines("/proc/cpuinfo"))
                            if (line.StartsWith("model name")) return line.Substring(line.IndexOf(':') + 1).Trim();
                } catch (IOException) { }
                return Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? RuntimeInformation.ProcessArchitecture.ToString();
            }
        }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        /// <summary>Memory in megabytes.</summary>
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static string deviceModel { get { return RuntimeInformation.OSArchitecture + " " + RuntimeInformation.RuntimeIdentifier; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string deviceUniqueIdentifier {
            get {
                string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName + Environment.UserName;
                using (var sha = System.Security.Cryptography.SHA1.Create())
                    return BitConverter.ToString(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(id))).Replace("-", "").ToLowerInvariant();
            }
        }
        public static int graphicsDeviceID { get { return 0; } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static string graphicsDeviceVendor { get { return ""; } }
        public static int graphicsDeviceVendorID { get { return 0; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static int graphicsShaderLevel { get { return 0; } }
        public static int maxTextureSize { get { return 0; } }
        public static NPOTSupport npotSupport { get { return NPOTSupport.None; } }
        public static int graphicsPixelFillrate { get { return -1; } }
        public static int supportedRenderTargetCount { get { return 0; } }
        public static bool supports3DTextures { get { return false; } }
        public static bool supportsAccelerometer { get { return false; } }
        public static bool supportsComputeShaders { get { return false; } }
        public static bool supportsGyroscope { get { return false; } }
        public static bool supportsShadows { get { return false; } }
    }
}
