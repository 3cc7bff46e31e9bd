using System;
using System.Collections.Generic;
using System.IO;
using BepInEx.Logging;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Starts the program once per test run as the host does: the loader over the built plug-ins, then the game as host.</summary>
    public static class GameFixture
    {
        private static Round round;
        public static readonly string GameDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
        public static readonly LogCapture Log = new LogCapture();

        public static void Load()
        {
            if (Log.Attached) return;
            Log.Attached = true;
            // One seed for the engine's random, so a run repeats the same rolls.
            UnityEngine.Random.InitState(1);
            BepInEx.Logging.Logger.Listeners.Add(Log);
            Loader.Start(GameDir, Path.Combine(Program.DefaultGameDir, "BepInEx", "plugins"), console: false);
        }

        /// <summary>The plug-ins loaded and the game started as host with its players.</summary>
        public static Round Round
        {
            get
            {
                Load();
                if (round == null) { round = new Round(); round.StartGame(); }
                return round;
            }
        }

        public static string ConfigPath(string guid) => Path.Combine(GameDir, "BepInEx", "config", guid + ".cfg");
    }

    public class LogCapture : ILogListener
    {
        public bool Attached;
        public readonly List<string> Lines = new List<string>();
        public void LogEvent(object sender, LogEventArgs e) { lock (Lines) Lines.Add($"[{e.Level}: {e.Source.SourceName}] {e.Data}"); }
        public bool Has(string text) { lock (Lines) return Lines.Exists(l => l.Contains(text)); }
        public void Dispose() { }
    }
}
