using System;
using System.IO;
using Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Base of the tests: each starts the program afresh, with its own PlayerPrefs folder, through the
    /// example's scenes and host (the engine stand-in is one world).
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string prefsDir;

        protected GameTest()
        {
            prefsDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(prefsDir);
            Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", prefsDir);
        }

        /// <summary>Starts (or restarts, keeping the saved PlayerPrefs) the program with a scene.</summary>
        protected void Start(string scene)
        {
            Host.Start(scene);
        }

        public void Dispose()
        {
            try { Directory.Delete(prefsDir, true); } catch (IOException) { }
        }
    }
}
