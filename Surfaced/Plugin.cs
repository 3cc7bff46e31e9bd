/*
 * Surfaced's entry point: Awake sets the shared logger, applies the player patches, binds the
 * config, runs the netcode setup, then builds lists of enemy, map object and item settings from
 * the bound config values. It passes each list with the same bundle name to its initializer.
 * Finally it looks up the Bell Crab Scrap item and applies the configured value range. The config
 * has to be bound before the lists are built, because every list reads values from it.
 */
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using LethalLib.Modules;
using UnityEngine;
using System.Reflection;
using GameNetcodeStuff;
using Surfaced.Configuration;
using SolidLib;
using Surfaced.Patches;
using SolidLib.Registry;
using UnityEngine.AI;
using UnityEngine.Animations;
using UnityEngine.Rendering;
using UnityEngine.InputSystem;
using Unity.Netcode;

namespace Surfaced
{
    //Plugin Initialization & Data
    [BepInPlugin(PluginInfo.PLUGIN_GUID, PluginInfo.PLUGIN_NAME, PluginInfo.PLUGIN_VERSION)]
    [BepInDependency("evaisa.lethallib", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("solidlib", BepInDependency.DependencyFlags.HardDependency)]
    public class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// A static copy of the plugin's log source, so other classes can log without a plugin
        /// instance; it is null until Awake assigns it.
        /// </summary>
        internal static new ManualLogSource Logger = null;
        public static Harmony _harmony = new("Surfaced");
        /// <summary>
        /// Assigned once in Awake; code that reads it before Awake gets null.
        /// </summary>
        internal new static PluginConfig BoundConfig { get; private set; } = null;

        public static AssetBundle surfacedassets;

        private void Awake()
        {
            Logger = base.Logger;

            SurfacedPatches.Init();

            // PatchAll with a type applies only the patches declared in PlayerControllerBPatches.
            _harmony.PatchAll(typeof(PlayerControllerBPatches));
            // Binding here also clears orphaned entries and saves the file, so keys that are no
            // longer bound are dropped on each load.
            BoundConfig = new PluginConfig(Config);

            // Runs before any initializer, so the static setup methods it finds have already run
            // when the enemies are registered.
            InitializeNetworkBehaviours();

            string bundleName = "surfacedenemies";

            // Most entries take their counts and weights from config, but Urchin uses a fixed
            // maximum of 4. Scary is enabled only when ScaryMode is true.
            List<EnemyConfig> surfacedEnemies = [
                new EnemyConfig { Name = "Bruce", AssetName = "BruceAsset", TerminalKeywordAsset = "BruceTN", TerminalNodeAsset = "BruceTK", Enabled = true, MaxSpawnCount = BoundConfig.BruceMaxSpawn.Value, PowerLevel = 3f, SpawnWeights = BoundConfig.BruceSpawnWeight.Value },
                new EnemyConfig { Name = "Mantisshrimp", AssetName = "MantisAsset", TerminalKeywordAsset = "MantisTN", TerminalNodeAsset = "MantisTK", Enabled = true, MaxSpawnCount = BoundConfig.MantisMaxSpawn.Value, PowerLevel = 0.5f, SpawnWeights = BoundConfig.MantisSpawnWeight.Value },
                new EnemyConfig { Name = "Urchin", AssetName = "UrchinAsset", TerminalKeywordAsset = "UrchinTN", TerminalNodeAsset = "UrchinTK", Enabled = true, MaxSpawnCount = 4, PowerLevel = 0f, SpawnWeights = BoundConfig.UrchinSpawnWeight.Value },
                new EnemyConfig { Name = "Scary", AssetName = "ScaryAsset", TerminalKeywordAsset = "ScaryTN", TerminalNodeAsset = "ScaryTK", Enabled = BoundConfig.ScaryMode.Value, MaxSpawnCount = 1, PowerLevel = 2f, SpawnWeights = BoundConfig.ScarySpawnWeight.Value },
                new EnemyConfig { Name = "Horse", AssetName = "HorseAsset", TerminalKeywordAsset = "HorseTN", TerminalNodeAsset = "HorseTK", Enabled = true, MaxSpawnCount = BoundConfig.HorseMaxSpawn.Value, PowerLevel = 0.1f, SpawnWeights = BoundConfig.HorseSpawnWeight.Value },
                new EnemyConfig { Name = "BellCrab", AssetName = "BellCrabAsset", TerminalKeywordAsset = "BellCrabTN", TerminalNodeAsset = "BellCrabTK", Enabled = true, MaxSpawnCount = BoundConfig.BellCrabMaxSpawn.Value, PowerLevel = 0.5f, SpawnWeights = BoundConfig.BellCrabSpawnWeight.Value },
                new EnemyConfig { Name = "Nemo", AssetName = "NemoAsset", TerminalKeywordAsset = "NemoTN", TerminalNodeAsset = "NemoTK", Enabled = true, MaxSpawnCount = BoundConfig.NemoMaxSpawn.Value, PowerLevel = 1f, SpawnWeights = BoundConfig.ClownSpawnWeight.Value }
            ];

            List<MapObjectConfig> surfacedMapObjects = [
                new MapObjectConfig { Name = "SeaMine", AssetName = "Seamine", Enabled = true, SpawnAmount = BoundConfig.SeamineAbundance.Value, Outside = false },

                new MapObjectConfig { Name = "Bertha", AssetName = "Bertha", Enabled = true, SpawnAmount = BoundConfig.BerthaAbundance.Value, Outside = false }
            ];

            // Bell Crab Scrap is registered disabled with empty weights. Ralvavia follows
            // ScaryMode, and Pickle Stick follows its toggle and configured price.
            List<ItemConfig> surfacedItems = [
                new ItemConfig { Name = "Bell Crab Scrap", AssetName = "BellCrabItem", Enabled = false, SpawnWeights = "", IsShopItem = false, ItemCost = 0 },
                new ItemConfig { Name = "Pickle Stick", AssetName = "PickleStickItem", Enabled = BoundConfig.PickleToggle.Value, SpawnWeights = "", IsShopItem = true, ItemCost = BoundConfig.PicklePrice.Value },
                new ItemConfig { Name = "Blahuce", AssetName = "BlahuceItem", Enabled = true, SpawnWeights = BoundConfig.BlahuceSpawnWeight.Value, IsShopItem = false, ItemCost = 0 },
                new ItemConfig { Name = "Ralvavia", AssetName = "RalvaviaItem", Enabled = BoundConfig.ScaryMode.Value, SpawnWeights = BoundConfig.RalvaviaSpawnWeight.Value, IsShopItem = false, ItemCost = 0 }
            ];

            // All three calls use the same bundle name, so every asset name listed above is looked
            // up in that one bundle.
            MapObjectInitializer.Initialize(bundleName, surfacedMapObjects);
            EnemyInitializer.Initialize(bundleName, surfacedEnemies);
            ItemInitializer.Initialize(bundleName, surfacedItems);

            // If no item is registered under this exact name, the value range is left unchanged;
            // with defaults it becomes 80 to 112.
            if (Registries.ItemRegistry.TryGetValue("Bell Crab Scrap", out Item bellcrabScrap))
            {
                bellcrabScrap.minValue = BoundConfig.BellCrabScrapMinimumValue.Value;
                bellcrabScrap.maxValue = BoundConfig.BellCrabScrapMaximumValue.Value;
            }

            Logger.LogInfo("Surfaced Enemies is loaded!!");
        }
        private static void InitializeNetworkBehaviours()
        {
            // See https://github.com/EvaisaDev/UnityNetcodePatcher?tab=readme-ov-file#preparing-mods-for-patching
            var types = Assembly.GetExecutingAssembly().GetTypes();
            foreach (var type in types)
            {
                // The flags omit Public, so public methods are never checked, even those marked
                // with the attribute.
                var methods = type.GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
                foreach (var method in methods)
                {
                    var attributes = method.GetCustomAttributes(typeof(RuntimeInitializeOnLoadMethodAttribute), false);
                    if (attributes.Length > 0)
                    {
                        // The methods are invoked with no target and no arguments.
                        method.Invoke(null, null);
                    }
                }
            }
        }
    }
}
