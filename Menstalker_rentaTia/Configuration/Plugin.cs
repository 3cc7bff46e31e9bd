/*
 * Loads the mod under BepInEx. Plugin.Awake first binds the spawn-weight setting through
 * PluginConfig. It then invokes each non-public method in this assembly that carries
 * RuntimeInitializeOnLoadMethod. Finally it loads an asset bundle from the plugin's own folder and
 * registers the enemy inside it with LethalLib. The order matters: the config must be bound before
 * its value is passed to Enemies.RegisterEnemy, and the enemy prefab is registered as a network
 * prefab before the enemy itself. If the bundle fails to load, an error is logged and nothing is
 * registered.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using LethalLib.Modules;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using System.Runtime.CompilerServices;


namespace Menstalker_rentaTia.Configuration
{
    /// <summary>
    /// Binding and pruning both happen in the constructor, so the single instance created in Awake
    /// reads or creates the setting and rewrites the file in one step.
    /// </summary>
    public class PluginConfig
    {
        /// <summary>
        /// Bound under section "Man stalker", key "Spawn weight", default 20. Awake reads Value
        /// once, so LethalLib gets the weight as it was at load time.
        /// </summary>
        public ConfigEntry<int> SpawnWeight;
        public PluginConfig(BaseUnityPlugin plugin)
        {
            this.SpawnWeight = plugin.Config.Bind("Man stalker", "Spawn weight", 20, "The spawn chance weight for ExampleEnemy, relative to other existing enemies.\nGoes up from 0, lower is more rare, 100 and up is very common.");

            // This just clears old entries that are no longer defined above, this could cause problems for configs being referenced elsewhere that existed in past updates
            this.ClearUnusedEntries(plugin);
        }
        /// <summary>
        /// Uses reflection to reach the config object's non-public OrphanedEntries property, then
        /// empties it and saves. It is called after the Bind above, so SpawnWeight is already bound
        /// and is not one of the values dropped.
        /// </summary>
        private void ClearUnusedEntries(BaseUnityPlugin plugin)
        {
            // Normally, old unused config entries don't get removed, so we do it with this piece of code.
            PropertyInfo orphanedEntriesProp = plugin.Config.GetType().GetProperty("OrphanedEntries", BindingFlags.NonPublic | BindingFlags.Instance);
            var orphanedEntries = (Dictionary<ConfigDefinition, string>)orphanedEntriesProp.GetValue(plugin.Config, null);
            orphanedEntries.Clear(); // Clear orphaned entries (Unbinded/Abandoned entries)
            plugin.Config.Save(); // Save the config file
        }
    }
}
namespace Menstalker_rentaTia
{
    public static class PluginInfo
    {
        public const string PLUGIN_GUID = "menstalker_galrolin";
        public const string PLUGIN_NAME = "menstalker_galrolin";
        public const string PLUGIN_VERSION = "1.2.2";
    }

    /// <summary>
    /// The plugin identity uses Plugin.ModGUID, while the name and version come from PluginInfo.
    /// The dependency attribute names LethalLib, whose Enemies and NetworkPrefabs modules Awake
    /// calls.
    /// </summary>
    [BepInPlugin(ModGUID, PluginInfo.PLUGIN_NAME, PluginInfo.PLUGIN_VERSION)]
    [BepInDependency("evaisa.lethallib")]
    public class Plugin : BaseUnityPlugin
    {
        public const string pluginName = "Men stalker (Hostile entity)";

	    public const string ModGUID = "wellaLin.menstalker_galrolin";
        public const string pluginVersion = "1.2.2";

        /// <summary>
        /// Hides the inherited instance Logger with a static field assigned in Awake, so static
        /// code and the enemy class can log through Plugin.Logger.
        /// </summary>
        internal new static ManualLogSource Logger;
        public static AssetBundle ModAssets;
        internal static Configuration.PluginConfig BoundConfig { get; private set; }

        private void Awake()
        {
            // Assigned first, so the error and info messages below have a logger to write to.
            Logger = base.Logger;

            BoundConfig = new Configuration.PluginConfig(this);
            // In this assembly, the methods found this way include the enemy's RPC handler
            // registration, which has to exist before those RPCs are sent or received.
            InitializeNetworkBehaviours();

            string assetDirectory = "ralrilinmenstalkerassets";
            // The bundle name is joined to the directory of the plugin DLL, so the bundle file
            // must sit next to the DLL.
            ModAssets = AssetBundle.LoadFromFile(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(this.Info.Location), assetDirectory));

            if (ModAssets == null)
            {
                Logger.LogError("Failed to load custom assets.");
                return;
            }

            // Assets are looked up by name inside the bundle; a name that is not present yields
            // null.
            EnemyType stalkerType = ModAssets.LoadAsset<EnemyType>("Menstalker_type");
            TerminalNode stalkerTerminalNode = ModAssets.LoadAsset<TerminalNode>("duskStalkerTN");
            TerminalKeyword stalkerTerminalKeyword = ModAssets.LoadAsset<TerminalKeyword>("duskStalkerTK");

            // Network Prefabs need to be registered. See https://lethal.wiki/dev/apparatus/network-prefabs
            // LethalLib registers prefabs on GameNetworkManager.Start.
            NetworkPrefabs.RegisterNetworkPrefab(stalkerType.enemyPrefab);

            // For different ways of registering your enemy, see https://github.com/EvaisaDev/LethalLib/blob/main/LethalLib/Modules/Enemies.cs
            Enemies.RegisterEnemy(stalkerType, BoundConfig.SpawnWeight.Value, LethalLib.Modules.Levels.LevelTypes.All, Enemies.SpawnType.Default, stalkerTerminalNode, stalkerTerminalKeyword);

            Logger.LogInfo($"Plugin {PluginInfo.PLUGIN_NAME} is loaded!");
        }

        private static void InitializeNetworkBehaviours()
        {
            var types = Assembly.GetExecutingAssembly().GetTypes();
            foreach (var type in types)
            {
                // Only non-public methods are requested, so a public method carrying the attribute
                // would not be found or invoked.
                var methods = type.GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
                foreach (var method in methods)
                {
                    var attributes = method.GetCustomAttributes(typeof(RuntimeInitializeOnLoadMethodAttribute), false);
                    if (attributes.Length > 0)
                    {
                        // Invoked with no target and no arguments, which fits a static
                        // parameterless method such as InitializeRPCS_Menstalker_rentaTia.
                        method.Invoke(null, null);
                    }
                }
            }
        }
    }
}
