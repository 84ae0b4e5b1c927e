using System;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The start: does the engine's part. It builds in code what the scene and its prefabs would hold,
    /// runs frames and turns typed commands into input until `quit`.
    /// Usage: dotnet run --project example -- [scene]   (scenes: see `help`)
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = args.Length > 0 ? args[0] : "game";
            Host.Start(scene);
            Console.WriteLine("Scene '" + scene + "' is running. Type `help` for the commands.");

            string line;
            while (!Application.quitRequested && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (line == "quit")
                    break;
                Host.Run(line);
            }
            Console.WriteLine("Bye.");
            return 0;
        }
    }
}
