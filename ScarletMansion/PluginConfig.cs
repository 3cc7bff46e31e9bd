/*
 * Declares every mansion setting as a static bundle that records its section, key, default value
 * and description and queues a binder for itself. Static fields initialize in declaration order,
 * so every bundle has queued its binder by the time Bind runs. Bind gives each bundle its BepInEx
 * entry, then applies the generation and lighting presets, which overwrite the entries they cover.
 * Min/max and branching-path bundles are built from plain bundles, so each becomes two or four
 * separate entries.
 */
using System;
using System.Collections.Generic;
using BepInEx.Configuration;

namespace ScarletMansion
{
    public class PluginConfig
    {
        // Declared first so the bundles below can add themselves when they are created.
        private static readonly List<Action<ConfigFile>> binders = new List<Action<ConfigFile>>();

        /// <summary>
        /// Each prefix is a section heading in the config file; the preset selectors sit in their
        /// own section, apart from the values they write.
        /// </summary>
        public const string dungeonPresetPrefix = "Dungeon Presets";
        public const string dungeonGenerationPrefix = "Dungeon Generation";
        public const string dungeonLootPrefix = "Dungeon Loot";
        public const string dungeonEnemiesPrefix = "Dungeon Enemies";
        public const string dungeonLightingPrefix = "Dungeon Lighting";

        /// <summary>
        /// The default, Default, casts to 1, so on a new config file Bind applies
        /// defaultGeneration. While any preset other than Custom is selected, its values replace
        /// hand-edited entries at every startup.
        /// </summary>
        public static ConfigEntryBundle<PresetConfig.DungeonGeneration> dungeonGenerationPreset = new ConfigEntryBundle<PresetConfig.DungeonGeneration>(dungeonPresetPrefix, "Dungeon Generation Preset", PresetConfig.DungeonGeneration.Default, "The preset of generation values. Custom keeps the values below as they are written.");
        public static ConfigEntryBundle<PresetConfig.DungeonLighting> dungeonLightingPreset = new ConfigEntryBundle<PresetConfig.DungeonLighting>(dungeonPresetPrefix, "Dungeon Lighting Preset", PresetConfig.DungeonLighting.Default, "The preset of lighting values. Custom keeps the values below as they are written.");

        public static ConfigEntryBundle<int> dunGenWidthBase = new ConfigEntryBundle<int>(dungeonGenerationPrefix, "Width Base", 250, "The base width of the mansion.");
        public static ConfigEntryBundle<int> dunGenLengthBase = new ConfigEntryBundle<int>(dungeonGenerationPrefix, "Length Base", 250, "The base length of the mansion.");
        public static ConfigEntryBundle<float> dunGenWidthMultiFactor = new ConfigEntryBundle<float>(dungeonGenerationPrefix, "Width Multiplier Factor", 5f, "How much the moon's size multiplier widens the mansion.");
        public static ConfigEntryBundle<float> dunGenLengthMultiFactor = new ConfigEntryBundle<float>(dungeonGenerationPrefix, "Length Multiplier Factor", 5f, "How much the moon's size multiplier lengthens the mansion.");
        public static ConfigEntryBundle<int> mainPathCount = new ConfigEntryBundle<int>(dungeonGenerationPrefix, "Main Path Count", 3, "The number of main paths.");
        /// <summary>
        /// Becomes two entries: Main Path Length Min with 8 and Main Path Length Max with 12.
        /// </summary>
        public static ConfigEntryBundleMinMax<int> mainPathLength = new ConfigEntryBundleMinMax<int>(dungeonGenerationPrefix, "Main Path Length", 8, 12, "The number of tiles on a main path.");
        /// <summary>
        /// Becomes four entries: Branch Path Section One Count Min 3, Count Max 5, Depth Min 2 and
        /// Depth Max 4.
        /// </summary>
        public static ConfigEntryBundleBranchingPath branchPathSectionOne = new ConfigEntryBundleBranchingPath(dungeonGenerationPrefix, "Branch Path Section One", 3, 5, 2, 4);
        public static ConfigEntryBundleBranchingPath branchPathSectionTwo = new ConfigEntryBundleBranchingPath(dungeonGenerationPrefix, "Branch Path Section Two", 2, 3, 1, 3);
        public static ConfigEntryBundleBranchingPath branchPathSectionThree = new ConfigEntryBundleBranchingPath(dungeonGenerationPrefix, "Branch Path Section Three", 1, 2, 1, 2);

        public static ConfigEntryBundle<float> lootMultiplier = new ConfigEntryBundle<float>(dungeonLootPrefix, "Loot Multiplier", 1.4f, "Multiplies the amount of scrap in the mansion.");
        public static ConfigEntryBundle<int> paintingCount = new ConfigEntryBundle<int>(dungeonLootPrefix, "Painting Count", 1, "The number of paintings.");
        public static ConfigEntryBundleMinMax<int> paintingExtraLoot = new ConfigEntryBundleMinMax<int>(dungeonLootPrefix, "Painting Extra Loot", 2, 3, "The extra scrap a painting adds.");
        public static ConfigEntryBundle<int> treasureRoomCount = new ConfigEntryBundle<int>(dungeonLootPrefix, "Treasure Room Count", 1, "The number of treasure rooms.");
        public static ConfigEntryBundleMinMax<int> treasureRoomLoot = new ConfigEntryBundleMinMax<int>(dungeonLootPrefix, "Treasure Room Loot", 2, 3, "The scrap in a treasure room.");

        public static ConfigEntryBundle<float> mapHazardsMultiplier = new ConfigEntryBundle<float>(dungeonEnemiesPrefix, "Map Hazards Multiplier", 1.6f, "Multiplies the number of map hazards.");
        public static ConfigEntryBundle<int> minIndoorEnemySpawnCount = new ConfigEntryBundle<int>(dungeonEnemiesPrefix, "Minimum Indoor Enemy Spawn Count", 1, "The number of enemies inside when the round starts.");

        /// <summary>
        /// These five weights are the entries that each lighting preset writes.
        /// </summary>
        public static ConfigEntryBundle<int> hallwayLightsWeight = new ConfigEntryBundle<int>(dungeonLightingPrefix, "Hallway Lights Weight", 150, "How often a hallway light spawns.");
        public static ConfigEntryBundle<int> ceilingLightsWeight = new ConfigEntryBundle<int>(dungeonLightingPrefix, "Ceiling Lights Weight", 150, "How often a ceiling light spawns.");
        public static ConfigEntryBundle<int> lightsSpawnZeroWeight = new ConfigEntryBundle<int>(dungeonLightingPrefix, "Lights Spawn Zero Weight", 5, "How often a room spawns no light.");
        public static ConfigEntryBundle<int> lightsSpawnOneWeight = new ConfigEntryBundle<int>(dungeonLightingPrefix, "Lights Spawn One Weight", 4, "How often a room spawns one light.");
        public static ConfigEntryBundle<int> lightsSpawnTwoWeight = new ConfigEntryBundle<int>(dungeonLightingPrefix, "Lights Spawn Two Weight", 1, "How often a room spawns two lights.");

        /// <summary>
        /// Binds every bundle, then lets the preset selectors write their preset now and whenever
        /// they are changed.
        /// </summary>
        public static void Bind(ConfigFile file)
        {
            // Binders run in the order the bundles were created. BepInEx's Bind loads the saved
            // value when the key is in the file and uses the default only when it is absent. Until
            // its binder has run, a bundle's config is null.
            foreach (var binder in binders)
                binder(file);

            // Subscribed after the loop, since the selectors' config fields are null before it.
            dungeonGenerationPreset.config.SettingChanged += (s, e) => UpdateDungeonGenerationPreset();
            dungeonLightingPreset.config.SettingChanged += (s, e) => UpdateDungeonLightingPreset();
            // Applied once here so a preset stored in the file takes effect even if it never
            // changes during the session. Each call saves and reloads the file on its own.
            UpdateDungeonGenerationPreset();
            UpdateDungeonLightingPreset();
        }

        public static void UpdateDungeonGenerationPreset()
        {
            // The enum value is the list index; for example, Vanilla is 5 and picks
            // vanillaGeneration.
            PresetConfig.UpdateFromPresetValue((int)dungeonGenerationPreset.config.Value, PresetConfig.dungeonGenerationChangeList);
        }

        public static void UpdateDungeonLightingPreset()
        {
            // Dark is 3 and picks darkLighting.
            PresetConfig.UpdateFromPresetValue((int)dungeonLightingPreset.config.Value, PresetConfig.dungeonLightingChangeList);
        }

        /// <summary>
        /// Holds a setting's definition and default before any ConfigFile exists. The constructor
        /// only queues the binding, and config is filled in when Bind runs the queued closure.
        /// </summary>
        public class ConfigEntryBundle<T>
        {
            public ConfigDefinition definition;
            public ConfigDescription description;
            public T defaultValue;
            public ConfigEntry<T> config;

            public ConfigEntryBundle(string section, string key, T defaultValue, string description)
            {
                definition = new ConfigDefinition(section, key);
                this.description = new ConfigDescription(description);
                this.defaultValue = defaultValue;
                // The closure reads this.defaultValue when Bind runs, not when the bundle is
                // built, and stores the returned entry on this bundle.
                binders.Add(file => config = file.Bind(definition, this.defaultValue, this.description));
            }
        }

        public class ConfigEntryBundleMinMax<T>
        {
            public ConfigEntryBundle<T> min;
            public ConfigEntryBundle<T> max;

            public ConfigEntryBundleMinMax(string section, string key, T defaultMin, T defaultMax, string description)
            {
                // For Painting Extra Loot this gives Painting Extra Loot Min with 2 and Painting
                // Extra Loot Max with 3. Each keeps the description with (minimum) or (maximum)
                // added.
                min = new ConfigEntryBundle<T>(section, key + " Min", defaultMin, description + " (minimum)");
                max = new ConfigEntryBundle<T>(section, key + " Max", defaultMax, description + " (maximum)");
            }
        }

        /// <summary>
        /// Groups the count and depth ranges of one branch path section as two min/max pairs.
        /// </summary>
        public class ConfigEntryBundleBranchingPath
        {
            public ConfigEntryBundleMinMax<int> count;
            public ConfigEntryBundleMinMax<int> depth;

            public ConfigEntryBundleBranchingPath(string section, string key, int countMin, int countMax, int depthMin, int depthMax)
            {
                // The count and depth descriptions are the same for every section; only the key
                // names tell the sections apart.
                count = new ConfigEntryBundleMinMax<int>(section, key + " Count", countMin, countMax, "The number of branch paths.");
                depth = new ConfigEntryBundleMinMax<int>(section, key + " Depth", depthMin, depthMax, "The number of tiles on a branch path.");
            }
        }
    }
}
