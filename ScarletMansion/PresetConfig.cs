/*
 * Defines named presets that overwrite groups of BepInEx config entries for dungeon generation and
 * lighting, and applies one on request. Each preset is a ChangeList holding Change objects that
 * pair a config entry with a target value; composite changes cover min/max pairs and
 * branching-path settings. A preset built from a base list copies the base's changes and replaces
 * or appends its own, so a derived preset only spells out what differs. UpdateFromPresetValue
 * picks a preset by index, and ChangeList.UpdateChanges writes every value into its entry, then
 * saves and reloads the config file.
 */
using BepInEx.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static ScarletMansion.PresetConfig;

namespace ScarletMansion
{
    public class PresetConfig
    {
        /// <summary>
        /// Holds no changes, so applying it leaves every entry as the user set it; the file is
        /// still saved and reloaded, and ToString reports "No changes.".
        /// </summary>
        public static ChangeList customChangeList = new ChangeList("Custom", "Disables auto loading of preset config values.");
        /// <summary>
        /// Every change here uses the one-argument constructor, so applying this preset puts all
        /// sixteen listed entries back to their bundle default values.
        /// </summary>
        public static ChangeList defaultGeneration = new ChangeList("Default", "The default generation values. Intended for lobbies with 3+ players.",
            new ChangeInt(PluginConfig.dunGenWidthBase),
            new ChangeInt(PluginConfig.dunGenLengthBase),
            new ChangeFloat(PluginConfig.dunGenWidthMultiFactor),
            new ChangeFloat(PluginConfig.dunGenLengthMultiFactor),
            new ChangeInt(PluginConfig.mainPathCount),
            new ChangeMinMaxInt(PluginConfig.mainPathLength),
            new ChangeBranchingPath(PluginConfig.branchPathSectionOne),
            new ChangeBranchingPath(PluginConfig.branchPathSectionTwo),
            new ChangeBranchingPath(PluginConfig.branchPathSectionThree),
            new ChangeFloat(PluginConfig.lootMultiplier),
            new ChangeInt(PluginConfig.paintingCount),
            new ChangeMinMaxInt(PluginConfig.paintingExtraLoot),
            new ChangeInt(PluginConfig.treasureRoomCount),
            new ChangeMinMaxInt(PluginConfig.treasureRoomLoot),
            new ChangeFloat(PluginConfig.mapHazardsMultiplier),
            new ChangeInt(PluginConfig.minIndoorEnemySpawnCount));
        /// <summary>
        /// Static fields initialise in textual order, so defaultGeneration must be declared above
        /// this line or the base list would still be null here. The result keeps all sixteen
        /// default changes and swaps three in place, for example mainPathCount becomes 2 while
        /// dunGenWidthBase stays at its default.
        /// </summary>
        public static ChangeList smallGeneration = new ChangeList("Small", "A smaller variation of the default generation values. Intended for lobbies with 1-3 players.",
            defaultGeneration,
            new ChangeInt(PluginConfig.mainPathCount, 2),
            new ChangeFloat(PluginConfig.lootMultiplier, 1.2f),
            new ChangeFloat(PluginConfig.mapHazardsMultiplier, 1.3f));
        /// <summary>
        /// The treasureRoomLoot change replaces the default pair with min 3 and max 4, since
        /// ChangeMinMaxInt matches only when both its min and max entries match.
        /// </summary>
        public static ChangeList moreLootGeneration = new ChangeList("More Loot, More Danger", "Increases the amount of loot, map hazards, and starting enemies in the mansion. Intended for lobbies with 3+ players.",
            defaultGeneration,
            new ChangeFloat(PluginConfig.lootMultiplier, 1.8f),
            new ChangeInt(PluginConfig.paintingCount, 3),
            new ChangeMinMaxInt(PluginConfig.paintingExtraLoot, 1, 3),
            new ChangeInt(PluginConfig.treasureRoomCount, 3),
            new ChangeMinMaxInt(PluginConfig.treasureRoomLoot,3, 4),
            new ChangeFloat(PluginConfig.mapHazardsMultiplier, 2.2f),
            new ChangeInt(PluginConfig.minIndoorEnemySpawnCount, 2));
        /// <summary>
        /// Builds on smallGeneration rather than the default, so it inherits mainPathCount 2 and
        /// overrides loot, paintings, treasure rooms, hazards and starting enemies on top.
        /// </summary>
        public static ChangeList bitMoreLootGeneration = new ChangeList("Bit More Loot, Bit More Danger", "Increases the amount of loot, map hazards, and starting enemies in the mansion a bit. Intended for lobbies with 1-3 players.",
            smallGeneration,
            new ChangeFloat(PluginConfig.lootMultiplier, 1.5f),
            new ChangeInt(PluginConfig.paintingCount, 3),
            new ChangeInt(PluginConfig.treasureRoomCount, 3),
            new ChangeFloat(PluginConfig.mapHazardsMultiplier, 1.75f),
            new ChangeInt(PluginConfig.minIndoorEnemySpawnCount, 2));
        /// <summary>
        /// Entries not named here, such as paintingCount and treasureRoomCount, keep the default
        /// values copied from defaultGeneration.
        /// </summary>
        public static ChangeList vanillaGeneration = new ChangeList("Vanilla", "Changes the dungeon generation to match closer to a vanilla dungeon.",
            defaultGeneration,
            new ChangeInt(PluginConfig.dunGenWidthBase, 200),
            new ChangeInt(PluginConfig.dunGenLengthBase, 200),
            new ChangeFloat(PluginConfig.dunGenWidthMultiFactor, 4f),
            new ChangeFloat(PluginConfig.dunGenLengthMultiFactor, 4f),
            new ChangeInt(PluginConfig.mainPathCount, 1),
            new ChangeMinMaxInt(PluginConfig.mainPathLength, 6, 9),
            new ChangeBranchingPath(PluginConfig.branchPathSectionOne, 4, 6, 3, 4),
            new ChangeBranchingPath(PluginConfig.branchPathSectionTwo, 2, 3, 2, 3),
            new ChangeBranchingPath(PluginConfig.branchPathSectionThree, 1, 2, 1, 2),
            new ChangeFloat(PluginConfig.lootMultiplier, 1f),
            new ChangeFloat(PluginConfig.mapHazardsMultiplier, 1f),
            new ChangeInt(PluginConfig.minIndoorEnemySpawnCount, 0));

        /// <summary>
        /// Resets the five lighting weight entries to their defaults; the lighting presets list all
        /// five entries directly instead of deriving from a base.
        /// </summary>
        public static ChangeList defaultLighting = new ChangeList("Default", "The default lighting values.",
            new ChangeInt(PluginConfig.hallwayLightsWeight),
            new ChangeInt(PluginConfig.ceilingLightsWeight),
            new ChangeInt(PluginConfig.lightsSpawnZeroWeight),
            new ChangeInt(PluginConfig.lightsSpawnOneWeight),
            new ChangeInt(PluginConfig.lightsSpawnTwoWeight));
        /// <summary>
        /// Setting lightsSpawnZeroWeight to 0 takes the zero-lights option out of the weighted
        /// choice, leaving one and two at weights 7 and 3.
        /// </summary>
        public static ChangeList brightLighting = new ChangeList("Bright", "Makes light sources much more common.",
            new ChangeInt(PluginConfig.hallwayLightsWeight, 450),
            new ChangeInt(PluginConfig.ceilingLightsWeight, 450),
            new ChangeInt(PluginConfig.lightsSpawnZeroWeight, 0),
            new ChangeInt(PluginConfig.lightsSpawnOneWeight, 7),
            new ChangeInt(PluginConfig.lightsSpawnTwoWeight, 3));
        public static ChangeList darkLighting = new ChangeList("Dark", "Makes light sources much less common.",
            new ChangeInt(PluginConfig.hallwayLightsWeight, 50),
            new ChangeInt(PluginConfig.ceilingLightsWeight, 50),
            new ChangeInt(PluginConfig.lightsSpawnZeroWeight, 2),
            new ChangeInt(PluginConfig.lightsSpawnOneWeight, 8),
            new ChangeInt(PluginConfig.lightsSpawnTwoWeight, 0));

        /// <summary>
        /// Order matches the DungeonGeneration enum, so an enum value cast to int indexes its own
        /// preset, for example Small is 2 and selects smallGeneration.
        /// </summary>
        public static List<ChangeList> dungeonGenerationChangeList = new List<ChangeList>() { customChangeList, defaultGeneration, smallGeneration, moreLootGeneration, bitMoreLootGeneration, vanillaGeneration };
        public static List<ChangeList> dungeonLightingChangeList = new List<ChangeList>() { customChangeList, defaultLighting, brightLighting, darkLighting };

        /// <summary>
        /// Members mirror dungeonGenerationChangeList position for position; reordering either one
        /// without the other applies the wrong preset.
        /// </summary>
        public enum DungeonGeneration
        {
            Custom,
            Default,
            Small,
            MoreLoot,
            BitMoreLoot,
            Vanilla
        }

        public enum DungeonLighting
        {
            Custom,
            Default,
            Bright,
            Dark
        }

        /// <summary>
        /// Named preset: a fixed array of changes applied together by UpdateChanges.
        /// </summary>
        public class ChangeList
        {
            public string name;
            public string description;
            public Change[] changes;
            /// <summary>
            /// The params array is stored as given, so with no changes passed the list is empty
            /// rather than null.
            /// </summary>
            public ChangeList(string name, string description, params Change[] changes)
            {
                this.name = name;
                this.description = description;
                this.changes = changes;
            }
            /// <summary>
            /// Merges a base preset with overrides; the base's order is kept, an override takes the
            /// slot of the base change it matches, and unmatched overrides go at the end.
            /// </summary>
            public ChangeList(string name, string description, ChangeList baseList, params Change[] changes)
            {
                this.name = name;
                this.description = description;
                List<Change> newChanges = new List<Change>();
                // Copies references only; the base and derived presets share the same Change
                // objects for entries that are not overridden.
                foreach(Change change in baseList.changes)
                {
                    newChanges.Add(change);
                }
                // Overrides are checked one by one against the growing list, so a later override
                // in the same call can replace an earlier appended one for the same entry.
                foreach(Change change in changes)
                {
                    bool found = false;
                    for (int i = 0; i < newChanges.Count; i++)
                    {
                        // IsEqual compares which config entries a change targets, not the stored
                        // values, so a default-valued and a custom-valued change for the same
                        // entry count as equal.
                        if (newChanges[i].IsEqual(change))
                        {
                            newChanges[i] = change;
                            found = true;
                            break;
                        }
                    }
                    // A change for an entry the base does not list is appended, e.g. a lighting
                    // change added to a generation preset would extend the list.
                    if(!found)
                        newChanges.Add(change);
                }
                this.changes = newChanges.ToArray();
            }

            /// <summary>
            /// Writes each stored value into its live config entry in array order, then persists
            /// the result.
            /// </summary>
            public void UpdateChanges()
            {
                Plugin.logger.LogDebug($"Updating config values with preset {name}");
                foreach (var change in changes)
                    change.Update();
                // Save writes the file with the new values, then Reload reads it back so the
                // in-memory entries reflect what is on disk.
                Plugin.Instance.Config.Save();
                Plugin.Instance.Config.Reload();
            }

            /// <summary>
            /// Lists one "Key: value" line per entry; min/max and branching-path changes contribute
            /// two or four lines each.
            /// </summary>
            public override string ToString()
            {
                string value = string.Empty;
                foreach (var change in changes)
                    value += $"{change}\n";
                // Only an empty change list leaves the text blank, which is then reported as "No
                // changes.".
                if (string.IsNullOrWhiteSpace(value))
                    value = "No changes.\n";

                return value;
            }

            /// <summary>
            /// Flattens every change into the config entries it touches; the HashSet drops an entry
            /// that appears in more than one change.
            /// </summary>
            public HashSet<ConfigEntryBase> GetAllConfigEntries()
            {
                HashSet<ConfigEntryBase> output = new HashSet<ConfigEntryBase>();
                foreach(ConfigEntryBase entry in changes.SelectMany(c => c.configBases))
                {
                    output.Add(entry);
                }
                return output;
            }
        }

        /// <summary>
        /// Base for a single or composite config edit: it names the entries it touches, can write
        /// its values, and can tell if another change targets the same entries.
        /// </summary>
        public abstract class Change
        {
            /// <summary>
            /// Yields each config entry this change writes, used to collect the entries a preset
            /// affects.
            /// </summary>
            public abstract System.Collections.Generic.IEnumerable<ConfigEntryBase> configBases { get; }
            public abstract void Update();

            /// <summary>
            /// Used by the merging ChangeList constructor to decide whether an override replaces a
            /// base change.
            /// </summary>
            public abstract bool IsEqual(Change target);
        }

        /// <summary>
        /// Change bound to one config entry of type T with the value to apply.
        /// </summary>
        public abstract class ChangeType<T> : Change
        {
            public PluginConfig.ConfigEntryBundle<T> configBundle;
            public ConfigEntry<T> configEntry { get { return configBundle.config; } }

            /// <summary>
            /// A single-entry change yields exactly its own config entry.
            /// </summary>
            public override IEnumerable<ConfigEntryBase> configBases { get { yield return configEntry; } }

            public T value;

            /// <summary>
            /// Takes the bundle's default value, so presets built this way restore defaults.
            /// </summary>
            public ChangeType(PluginConfig.ConfigEntryBundle<T> configBundle)
            {
                this.configBundle = configBundle;
                value = configBundle.defaultValue;
            }

            /// <summary>
            /// Stores the given value as the target for the entry when the preset is applied.
            /// </summary>
            public ChangeType(PluginConfig.ConfigEntryBundle<T> configBundle, T value)
            {
                this.configBundle = configBundle;
                this.value = value;
            }

            /// <summary>
            /// Assigns through BoxedValue, which sets the entry from an object; value is of type T
            /// so it matches the entry's type.
            /// </summary>
            public override void Update()
            {
                configEntry.BoxedValue = value;
            }

            /// <summary>
            /// Matches when the other change has the same T and both entries share a
            /// ConfigDefinition (section and key); a ChangeInt never equals a ChangeFloat.
            /// </summary>
            public override bool IsEqual(Change obj)
            {
                // The cast yields null for other Change types and for a different T, which falls
                // through to false.
                var comp = obj as ChangeType<T>;
                if (comp != null)
                    return Equals(configEntry.Definition, comp.configEntry.Definition);
                return false;
            }

            /// <summary>
            /// Prints the bundle's key with the value this change would apply, not the entry's
            /// current value.
            /// </summary>
            public override string ToString()
            {
                return $"{configBundle.definition.Key}: {value}";
            }
        }

        public class ChangeBool : ChangeType<bool>
        {
            public ChangeBool(PluginConfig.ConfigEntryBundle<bool> configEntry) : base(configEntry)
            {
            }

            public ChangeBool(PluginConfig.ConfigEntryBundle<bool> configEntry, bool value) : base(configEntry, value)
            {
            }
        }

        public class ChangeFloat : ChangeType<float>
        {
            public ChangeFloat(PluginConfig.ConfigEntryBundle<float> configEntry) : base(configEntry)
            {
            }

            public ChangeFloat(PluginConfig.ConfigEntryBundle<float> configEntry, float value) : base(configEntry, value)
            {
            }
        }

        public class ChangeInt : ChangeType<int>
        {
            public ChangeInt(PluginConfig.ConfigEntryBundle<int> configEntry) : base(configEntry)
            {
            }

            public ChangeInt(PluginConfig.ConfigEntryBundle<int> configEntry, int value) : base(configEntry, value)
            {
            }
        }

        /// <summary>
        /// Pairs two int changes for an entry bundle that stores a lower and an upper bound.
        /// </summary>
        public class ChangeMinMaxInt : Change
        {
            public ChangeInt min;
            public ChangeInt max;

            /// <summary>
            /// Yields the min entry then the max entry, two entries in total.
            /// </summary>
            public override IEnumerable<ConfigEntryBase> configBases { get { yield return min.configEntry; yield return max.configEntry; } }

            public ChangeMinMaxInt(PluginConfig.ConfigEntryBundleMinMax<int> configBundle)
            {
                min = new ChangeInt(configBundle.min);
                max = new ChangeInt(configBundle.max);
            }
            /// <summary>
            /// int.MaxValue acts as "keep default" for either bound, e.g. (bundle, 3, int.MaxValue)
            /// gives min 3 and max at the bundle's default.
            /// </summary>
            public ChangeMinMaxInt(PluginConfig.ConfigEntryBundleMinMax<int> configBundle, int minValue, int maxValue)
            {
                // Each bound is resolved on its own, so only the bound passed as int.MaxValue
                // falls back.
                min = new ChangeInt(configBundle.min, minValue == int.MaxValue ? configBundle.min.defaultValue : minValue);
                max = new ChangeInt(configBundle.max, maxValue == int.MaxValue ? configBundle.max.defaultValue : maxValue);
            }

            public override void Update()
            {
                min.Update();
                max.Update();
            }

            /// <summary>
            /// Both bounds must target the same entries; matching only one bound is not enough to
            /// replace the change.
            /// </summary>
            public override bool IsEqual(Change obj)
            {
                var comp = obj as ChangeMinMaxInt;
                if (comp != null)
                    return min.IsEqual(comp.min) && max.IsEqual(comp.max);
                return false;
            }

            public override string ToString()
            {
                return min.ToString() + "\n" + max.ToString();
            }
        }

        /// <summary>
        /// Float version of the min/max pair, with float.MaxValue as the "keep default" value for a
        /// bound.
        /// </summary>
        public class ChangeMinMaxFloat : Change
        {
            public ChangeFloat min;
            public ChangeFloat max;

            public override IEnumerable<ConfigEntryBase> configBases { get { yield return min.configEntry; yield return max.configEntry; } }

            public ChangeMinMaxFloat(PluginConfig.ConfigEntryBundleMinMax<float> configBundle)
            {
                min = new ChangeFloat(configBundle.min);
                max = new ChangeFloat(configBundle.max);
            }
            /// <summary>
            /// Same fallback as the int variant: a bound given as float.MaxValue takes its bundle
            /// default.
            /// </summary>
            public ChangeMinMaxFloat(PluginConfig.ConfigEntryBundleMinMax<float> configBundle, float minValue, float maxValue)
            {
                min = new ChangeFloat(configBundle.min, minValue == float.MaxValue ? configBundle.min.defaultValue : minValue);
                max = new ChangeFloat(configBundle.max, maxValue == float.MaxValue ? configBundle.max.defaultValue : maxValue);
            }

            public override void Update()
            {
                min.Update();
                max.Update();
            }

            public override bool IsEqual(Change obj)
            {
                var comp = obj as ChangeMinMaxFloat;
                if (comp != null)
                    return min.IsEqual(comp.min) && max.IsEqual(comp.max);
                return false;
            }

            public override string ToString()
            {
                return min.ToString() + "\n" + max.ToString();
            }
        }

        /// <summary>
        /// Combines two min/max pairs, branch count and branch depth, for one branching-path
        /// section.
        /// </summary>
        public class ChangeBranchingPath : Change
        {
            public ChangeMinMaxInt count;
            public ChangeMinMaxInt depth;

            /// <summary>
            /// Yields four entries in order: count min, count max, depth min, depth max.
            /// </summary>
            public override IEnumerable<ConfigEntryBase> configBases
            {
                get
                {
                    foreach(var config in count.configBases)
                    {
                        yield return config;
                    }
                    foreach (var config in depth.configBases)
                    {
                        yield return config;
                    }
                }
            }

            public ChangeBranchingPath(PluginConfig.ConfigEntryBundleBranchingPath configBundle)
            {
                count = new ChangeMinMaxInt(configBundle.count);
                depth = new ChangeMinMaxInt(configBundle.depth);
            }
            /// <summary>
            /// Values go through ChangeMinMaxInt, so any argument equal to int.MaxValue keeps that
            /// bound's default.
            /// </summary>
            public ChangeBranchingPath(PluginConfig.ConfigEntryBundleBranchingPath configBundle, int countMin, int countMax, int depthMin, int depthMax)
            {
                count = new ChangeMinMaxInt(configBundle.count, countMin, countMax);
                depth = new ChangeMinMaxInt(configBundle.depth, depthMin, depthMax);
            }

            public override void Update()
            {
                count.Update();
                depth.Update();
            }

            /// <summary>
            /// Equal only when both the count pair and the depth pair target the same entries as
            /// the other section.
            /// </summary>
            public override bool IsEqual(Change obj)
            {
                var comp = obj as ChangeBranchingPath;
                if (comp != null)
                    return count.IsEqual(comp.count) && depth.IsEqual(comp.depth);
                return false;
            }

            public override string ToString()
            {
                return count.ToString() + "\n" + depth.ToString();
            }
        }

        /// <summary>
        /// Applies the preset at the given index; values outside the list, such as negative numbers
        /// or 4 for the four-entry lighting list, are ignored with no error or log.
        /// </summary>
        public static void UpdateFromPresetValue(int value, List<PresetConfig.ChangeList> changeList)
        {
            // Keeps a stale or out-of-range stored index from throwing on the list lookup.
            if (value >= 0 && value < changeList.Count)
            {
                changeList[value].UpdateChanges();
            }
        }
    }
}
