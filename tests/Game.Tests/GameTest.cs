using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using Yurowm.GameCore;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Base of the tests: each starts the program afresh, with its own PlayerPrefs folder, through the
    /// example's scenes and host (the engine stand-in is one world).
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        /// <summary>Level 1's field (top row first): `drag 2 1 2 0` lines up R R R in row 0, and the fall lines up R R R in row 1.</summary>
        protected static readonly string[] TwoLines = { "BYPRGBY", "RGBYPRG", "YPRGBYP", "GBYPRGB", "PRRBYPR", "BYRRGBY", "RRBYPRG" };

        protected readonly string prefsDir;

        protected GameTest()
        {
            prefsDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(prefsDir);
            Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", prefsDir);
        }

        /// <summary>Starts (or restarts, keeping the saved PlayerPrefs) the program with a scene.</summary>
        protected static void Start(string scene)
        {
            Host.Start(scene);
        }

        protected static void Run(string line)
        {
            Host.Run(line);
        }

        protected static SessionInfo Session
        {
            get { return SessionInfo.current; }
        }

        protected static Slot At(int x, int y)
        {
            return Slot.HasSlot(new int2(x, y));
        }

        /// <summary>The piece's slot, as the commands name it.</summary>
        protected static string At(EvolveChipPlace place)
        {
            return place.Chip.slot.position.x + " " + place.Chip.slot.position.y;
        }

        /// <summary>The chip colour of a board letter.</summary>
        protected static ItemColor ColorOf(char letter)
        {
            return Enum.GetValues(typeof(ItemColor)).Cast<ItemColor>().First(c => c > ItemColor.Universal && c.ToString()[0] == letter);
        }

        /// <summary>Repaints the field's chips as the rows say (top row first, as `board` prints).</summary>
        protected static void Paint(string[] rows)
        {
            for (int y = 0; y < rows.Length; y++)
                for (int x = 0; x < rows[y].Length; x++)
                    ((SimpleChip) At(x, rows.Length - 1 - y).chip).Repaint(ColorOf(rows[y][x]));
            Assert.Equal(string.Join(Environment.NewLine, rows) + Environment.NewLine, KitScene.Board());
        }

        /// <summary>What the colour goal still wants of the colour.</summary>
        protected static int Left(ItemColor color)
        {
            return Session.GetGoal<ColorCollectionGoal>().colorTarget[color];
        }

        /// <summary>Runs frames (at most the seconds given) until the session is over; the times at which a move was spent.</summary>
        protected static List<float> PlayOut(float seconds)
        {
            var times = new List<float>();
            for (int moves = Session.GetMovesCount(), i = 0; i < seconds / Host.FrameTime && !Session.IsFinished; i++)
            {
                Host.Frame();
                for (; moves > Session.GetMovesCount(); moves--)
                    times.Add(Time.time);
            }
            Assert.True(Session.IsFinished);
            return times;
        }

        /// <summary>Runs frames until the condition holds, for the seconds given at most.</summary>
        protected static void Until(Func<bool> condition, float seconds = 20f)
        {
            for (int i = 0; !condition(); i++)
            {
                Assert.True(i < seconds / Host.FrameTime, "Timed out");
                Host.Frame();
            }
        }

        /// <summary>The messages logged from now on.</summary>
        protected static List<string> Logged()
        {
            var log = new List<string>();
            Application.logMessageReceived += (message, stack, type) => log.Add(message);
            return log;
        }

        public virtual void Dispose()
        {
            try { Directory.Delete(prefsDir, true); } catch (IOException) { }
        }
    }
}
