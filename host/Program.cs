/*
 * Runs one round outside the game. The game folder comes from the first argument or the assembly's
 * GameDir metadata. Its plug-ins must exist; they are loaded, then a round is started and played.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Host
{
    public static class Program
    {
        /// <summary>The game folder beside the host, filled by the build.</summary>
        public static string DefaultGameDir =>
            typeof(Program).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "GameDir").Value;

        /// <summary>dotnet run --project host [game folder]</summary>
        public static int Main(string[] args)
        {
            string gameDir = args.Length > 0 ? args[0] : DefaultGameDir;
            // Without a BepInEx/plugins folder there is nothing to load, so the host exits with
            // code 1 before touching the game.
            if (!Directory.Exists(Path.Combine(gameDir, "BepInEx", "plugins")))
            {
                Console.Error.WriteLine($"No plug-ins under {Path.Combine(gameDir, "BepInEx", "plugins")}: build the solution first.");
                return 1;
            }
            Loader.Start(gameDir);
            var round = new Round();
            round.StartGame();
            round.Play();
            return 0;
        }
    }
}
