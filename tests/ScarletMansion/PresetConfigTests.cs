/*
 * Checks that picking a generation or lighting preset rewrites the entries it sets and saves them
 * to the plugin's config file. Invalid or custom preset numbers must change nothing. ConfigText
 * rereads the file on each access, so the assertions see what reached disk. ResetPresets runs in
 * every finally block, so later tests start from the same values.
 */
using System.IO;
using BepInEx.Bootstrap;
using ScarletMansion;
using Xunit;

namespace Tests.ScarletMansionPart
{
    public class PresetConfigTests
    {
        private static string ConfigText => File.ReadAllText(GameFixture.ConfigPath(ScarletMansion.Plugin.modGUID));

        /// <summary>
        /// Applies preset 1 to both change lists, then sets both preset selections back to Default.
        /// </summary>
        private static void ResetPresets()
        {
            PresetConfig.UpdateFromPresetValue(1, PresetConfig.dungeonGenerationChangeList);
            PresetConfig.UpdateFromPresetValue(1, PresetConfig.dungeonLightingChangeList);
            PluginConfig.dungeonGenerationPreset.config.Value = PresetConfig.DungeonGeneration.Default;
            PluginConfig.dungeonLightingPreset.config.Value = PresetConfig.DungeonLighting.Default;
        }

        [Fact]
        public void SelectedPresetRewritesItsEntriesAndSavesTheFile()
        {
            GameFixture.Load();
            // The loaded plugin must report version 1.3.27 to three parts, and the file must start
            // with a width base of 250.
            Assert.Equal("1.3.27", Chainloader.PluginInfos[ScarletMansion.Plugin.modGUID].Metadata.Version.ToString(3));
            Assert.Contains("Width Base = 250", ConfigText);
            try
            {
                // Setting the selection applies the preset at once: width 200, main path 6 to 9,
                // and the branch count and depth ranges, all written to the file.
                PluginConfig.dungeonGenerationPreset.config.Value = PresetConfig.DungeonGeneration.Vanilla;
                Assert.Equal(200, PluginConfig.dunGenWidthBase.config.Value);
                Assert.Equal((6, 9), (PluginConfig.mainPathLength.min.config.Value, PluginConfig.mainPathLength.max.config.Value));
                Assert.Equal((4, 6, 3, 4), (PluginConfig.branchPathSectionOne.count.min.config.Value, PluginConfig.branchPathSectionOne.count.max.config.Value,
                    PluginConfig.branchPathSectionOne.depth.min.config.Value, PluginConfig.branchPathSectionOne.depth.max.config.Value));
                Assert.Contains("Width Base = 200", ConfigText);
                Assert.Contains("Dungeon Generation Preset = Vanilla", ConfigText);

                // The Dark lighting preset changes only lighting entries, so the width of 200 set
                // by Vanilla stays.
                PluginConfig.dungeonLightingPreset.config.Value = PresetConfig.DungeonLighting.Dark;
                Assert.Equal(50, PluginConfig.hallwayLightsWeight.config.Value);
                Assert.Contains("Lights Spawn Two Weight = 0", ConfigText);
                Assert.Equal(200, PluginConfig.dunGenWidthBase.config.Value);
            }
            finally { ResetPresets(); }
        }

        /// <summary>
        /// -1 and 6 lie outside the presets, and the test treats 0 as the custom choice.
        /// </summary>
        [Theory]
        [InlineData(-1)]
        [InlineData(0)]
        [InlineData(6)]
        public void OutOfRangeOrCustomPresetChangesNothing(int preset)
        {
            GameFixture.Load();
            try
            {
                // 9 is a marker value; both it and the file snapshot must survive the call
                // unchanged.
                PluginConfig.lootMultiplier.config.Value = 9f;
                string before = ConfigText;
                PresetConfig.UpdateFromPresetValue(preset, PresetConfig.dungeonGenerationChangeList);
                Assert.Equal(9f, PluginConfig.lootMultiplier.config.Value);
                Assert.Equal(before, ConfigText);
            }
            finally { ResetPresets(); }
        }

        [Fact]
        public void InheritedPresetsResetWhatTheyDoNotName()
        {
            GameFixture.Load();
            try
            {
                // The hand-set width of 999 and painting minimum of 7 must not survive. Applying
                // BitMoreLoot also resets entries it inherits, giving 250 and 2, alongside its own
                // path, loot and hazard values.
                PluginConfig.dunGenWidthBase.config.Value = 999;
                PluginConfig.paintingExtraLoot.min.config.Value = 7;
                PresetConfig.UpdateFromPresetValue((int)PresetConfig.DungeonGeneration.BitMoreLoot, PresetConfig.dungeonGenerationChangeList);
                Assert.Equal(250, PluginConfig.dunGenWidthBase.config.Value);
                Assert.Equal(2, PluginConfig.paintingExtraLoot.min.config.Value);
                Assert.Equal(2, PluginConfig.mainPathCount.config.Value);
                Assert.Equal(1.5f, PluginConfig.lootMultiplier.config.Value);
                Assert.Equal(1.75f, PluginConfig.mapHazardsMultiplier.config.Value);
            }
            finally { ResetPresets(); }
        }
    }
}
