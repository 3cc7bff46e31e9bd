/*
 * Binds every setting of the mod into the BepInEx config file under five sections, and exposes
 * each entry as a property that other code reads at run time. Automatic saving is off while
 * binding, so the file is not rewritten after each Bind. Entries left in the file with no matching
 * binding are then dropped, and the file is written once. Number settings carry
 * AcceptableValueRange limits, so BepInEx clamps an out-of-range number read from the file.
 */
using System.Collections.Generic;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;

namespace Bozoros
{
    public class Config
    {
        /// <summary>
        /// Each property is set once in the constructor; the private setters stop other code from
        /// replacing an entry, though an entry's Value can still change.
        /// </summary>
        public ConfigEntry<bool> STREAMER_FRIENDLY { get; private set; }
        /// <summary>
        /// The three particle settings are intensities limited to the range 0 to 1.
        /// </summary>
        public ConfigEntry<float> FIREWORK_PARTICLES { get; private set; }
        public ConfigEntry<float> CONFETTI_PARTICLES { get; private set; }
        public ConfigEntry<float> BALLOON_PARTICLES { get; private set; }
        /// <summary>
        /// The four volume settings accept 0 to 2, and only the announcer defaults to the top of
        /// that range.
        /// </summary>
        public ConfigEntry<float> FIREWORK_MUSIC_VOLUME { get; private set; }
        public ConfigEntry<float> FIREWORK_EXPLOSION_VOLUME { get; private set; }
        public ConfigEntry<float> ANNOUNCER_VOLUME { get; private set; }
        public ConfigEntry<float> TENT_MUSIC_VOLUME { get; private set; }
        /// <summary>
        /// Each name list is stored as one comma-separated string; the defaults show the format,
        /// and names may contain spaces, as in the Santa list.
        /// </summary>
        public ConfigEntry<string> GOOFY_PUFFER_NAMES { get; private set; }
        public ConfigEntry<string> CLOWN_GIANT_NAMES { get; private set; }
        public ConfigEntry<string> SANTA_BUTLER_NAMES { get; private set; }
        /// <summary>
        /// The range starts at -1 so the value the description gives for disabling balloons is
        /// accepted; a lower number is clamped to -1.
        /// </summary>
        public ConfigEntry<int> BALLOON_PRICE { get; private set; }
        public ConfigEntry<bool> MODIFY_SHIP_NODE { get; private set; }

        public Config(ConfigFile cfg)
        {
            // While this is true, BepInEx writes the file after every Bind call below.
            cfg.SaveOnConfigSet = false;

            // General
            
            STREAMER_FRIENDLY = cfg.Bind("General", "StreamerFriendly", true,
                "Whether the music is streamer-friendly or not.");
            
            // Particles
            
            FIREWORK_PARTICLES = cfg.Bind("Particles", "FireworkParticles", 1f,
                new ConfigDescription("Intensity of firework particles at the end of a clear day.",
                new AcceptableValueRange<float>(0f,1f)));

            CONFETTI_PARTICLES = cfg.Bind("Particles", "ConfettiParticles", 1f,
                new ConfigDescription("Intensity of confetti particles during eclipsed weather.",
                new AcceptableValueRange<float>(0f,1f)));
            
            BALLOON_PARTICLES = cfg.Bind("Particles", "BalloonParticles", 1f,
                new ConfigDescription("Intensity of balloon particles during stormy weather.",
                new AcceptableValueRange<float>(0f,1f)));
            
            // Audio
            
            FIREWORK_MUSIC_VOLUME = cfg.Bind("Audio", "FireworkMusicVolume", 1f,
                new ConfigDescription("Volume level for the firework music at the end of a clear day.",
                new AcceptableValueRange<float>(0f, 2f)));
            
            FIREWORK_EXPLOSION_VOLUME = cfg.Bind("Audio", "FireworkExplosionVolume", 1f,
                new ConfigDescription("Volume level for the firework explosion sound effects at the end of a clear day.",
                new AcceptableValueRange<float>(0f, 2f)));
            
            ANNOUNCER_VOLUME = cfg.Bind("Audio", "AnnouncerVolume", 2f,
                new ConfigDescription("Volume level for the announcer voice at the end of each day.",
                new AcceptableValueRange<float>(0f, 2f)));
            
            TENT_MUSIC_VOLUME = cfg.Bind("Audio", "TentMusicVolume", 1f,
                new ConfigDescription("Volume level for the circus tent music near every entrance.",
                    new AcceptableValueRange<float>(0f, 2f)));
            
            // Enemies
            
            GOOFY_PUFFER_NAMES = cfg.Bind("Enemies", "GoofyPufferNames", 
                "Steve,Krusty,Ronald,Arthur,Toodles,Jingles,Dusty,Dumbo,Bingo,Whistle,Mittens,Pancake,Freckles,Chester,Oddball,Snuggles,Charlie,Bashful,Flower,Jumbo,Jimbo,Snickers,Pogo,Giggles,Loofy,Blinky,Ruffles,Dinky,Beebo",
                "A comma-separated list of names for Spore Lizard enemy variants to show in their scan node. Requires restart.");

            CLOWN_GIANT_NAMES = cfg.Bind("Enemies", "ClownGiantNames",
                "Penn,Teller,Houdini,Dante,Copperfield,Blaine,Angel,Borden,Angier,Merlin,Kaito,Oz,Zatara,Mysterio,Riddler,Eisenheim,Gallico,Splendini",
                "A comma-separated list of names for Forest Giant enemy variants to show in their scan node. Requires restart.");

            SANTA_BUTLER_NAMES = cfg.Bind("Enemies", "SantaButlerNames",
                "Santa Claus,St. Nicholas,Joulupukki,Sinterklaas,Ded Moroz,Julenisse,Mikulás,Shengdan Laoren,Père Noël,Krampus,Knecht Ruprecht,Kriss Kringle",
                "A comma-separated list of names for Santa Butler enemy variants to show in their scan node. Requires restart.");
            
            // Mechanics
            
            BALLOON_PRICE = cfg.Bind("Mechanics", "BalloonPrice", 15,
                new ConfigDescription("Credits required to purchase a one-time balloon shortcut from one of the balloon stands around the map. Can be set to -1 to disable (if you HATE fun).",
                new AcceptableValueRange<int>(-1, 1000)));
            
            // Other
            
            MODIFY_SHIP_NODE = cfg.Bind("Other", "ModifyShipNode", false,
                "Increase (subjective) accuracy of the ship's scan node.");

            // Must run after the last Bind. A Bind takes its saved value from the orphaned
            // entries, so clearing them earlier would reset a setting bound later to its default.
            // Clearing them now keeps keys that no setting uses out of the saved file.
            ClearOrphanedEntries(cfg);
            // Saving is switched back on before the single explicit Save, so later changes to any
            // entry are written as they happen.
            cfg.SaveOnConfigSet = true;
            cfg.Save();
        }
        
        #pragma warning disable CS0109
        /// <summary>
        /// Reaches the non-public OrphanedEntries dictionary of ConfigFile through Harmony's
        /// AccessTools reflection and empties it; if the getter returns null, nothing is cleared.
        /// </summary>
        private void ClearOrphanedEntries(ConfigFile config)
        {
            var orphanedEntriesProp = AccessTools.Property(typeof(ConfigFile), "OrphanedEntries");
            var orphanedEntries = (Dictionary<ConfigDefinition, string>)orphanedEntriesProp.GetValue(config);
            orphanedEntries?.Clear();
        }
    }
}
