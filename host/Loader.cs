using BepInEx.Bootstrap;
using BepInEx.Logging;

namespace Host
{
    /// <summary>The mod loader's part of the start.</summary>
    public static class Loader
    {
        private static bool started;

        /// <summary>Loads every plug-in of the game folder once per process, printing the log to the console.</summary>
        public static void Start(string gameDir, string pluginDir = null, bool console = true)
        {
            if (started) return;
            started = true;
            if (console) Logger.Listeners.Add(new ConsoleLogListener());
            Chainloader.Initialize(gameDir);
            Chainloader.Start(pluginDir);
        }
    }
}
