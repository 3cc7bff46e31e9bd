/*
 * Serves as the BepInEx entry point. On load it records the instance, creates the logger, binds
 * the config and applies the stored presets. It then registers network message handlers and
 * installs the Harmony patches declared in ScarletGenericManager, and later steps rely on earlier
 * ones.
 */
using System.Linq;
using System.Reflection;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace ScarletMansion
{
    [BepInPlugin(modGUID, modName, modVersion)]
    public class Plugin : BaseUnityPlugin
    {
        public const string modGUID = "dev.cyvaro.scarletmansion";
        private const string modName = "Scarlet Mansion";
        private const string modVersion = "1.3.27";

        public readonly Harmony harmony = new Harmony(modGUID);
        public static Plugin Instance { get; private set; }
        public static ManualLogSource logger { get; internal set; }

        void Awake()
        {
            // Instance and logger are set before Bind because applying a preset logs through
            // logger and saves through Plugin.Instance.Config.
            if (Instance == null) Instance = this;
            logger = BepInEx.Logging.Logger.CreateLogSource(modGUID);

            // Bound first, since PresetConfig reads the bundles the moment it is touched.
            PluginConfig.Bind(Config);

            // The RPC handlers must be in the table before any network message arrives.
            var initializers = Assembly.GetExecutingAssembly().GetTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static))
                .Where(m => m.GetCustomAttributes(typeof(RuntimeInitializeOnLoadMethodAttribute), false).Length > 0);
            // Each marked method is invoked with no arguments, so it must be static and
            // parameterless.
            foreach (var method in initializers)
                method.Invoke(null, null);

            harmony.PatchAll(typeof(GamePatch.Managers.ScarletGenericManager));

            logger.LogInfo($"Plugin {modName} has been loaded!");
        }
    }
}
