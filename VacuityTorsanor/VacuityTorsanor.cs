/*
 * BepInEx entry point for the Vacuity moon. On load it stores the logger and instance, runs the
 * assembly's load-time initialisers, applies Harmony patches, then copies its settings from the
 * plugin's config file into static fields. It also performs a one-time reset of the saved cutscene
 * index and records in PlayerPrefs whether that reset has already run.
 */
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace VacuityTorsanor
{
    [BepInPlugin("lanrifen.Ce.Vacuity", "VacuityTorsanor", "1.0.0")]
    public class VacuityTorsanor : BaseUnityPlugin
    {
        /// <summary>
        /// Set in Awake; null! only suppresses the nullable warning until then.
        /// </summary>
        public static VacuityTorsanor Instance { get; private set; } = null!;
        internal new static ManualLogSource Logger { get; private set; } = null!;
        internal new static Harmony? Harmony { get; set; }
        internal static Config BoundConfig { get; private set; } = null!;

        public static int clearSave = 0;
        public static int fixedCutsceneIndex = 2;
        public static bool fixedCutsceneToggled = false;
        public static bool winterMode = true;
        public static bool fixedSeason = false;

        private void Awake()
        {
            Logger = base.Logger;
            Instance = this;
            NetcodePatcher();
            Patch();

            Logger.LogInfo("lanrifen.Ce.Vacuity v1.0.0, Vacuity Moon has been loaded. Now loading code...");
            DisplayWelcomeMessage();

            // Each setting is read once here and its value copied into a static field, so config
            // edits made while the game runs don't reach these fields.
            clearSave = Config.Bind("General", "Reset Mod Save Game", 0, "Set value '1' if you want to remove save").Value;
            fixedCutsceneIndex = Config.Bind("General", "Fixed Cutscene Index", 2, "[Requires last option enabled] Set value from 0 (zero is the first cutscene) to 6 (last cutscene)").Value;
            fixedCutsceneToggled = Config.Bind("General", "Fixed Cutscene Enabled", false, "Enable/Disable fixed cutscene, with that I mean looped one cutscene everytime you land to this moon.").Value;

            // The reset runs once each time the setting is switched to 1. For example, a setting
            // of 1 with the flag at 0 resets the index and sets the flag to 1, so later launches
            // with 1 skip the reset. A setting of 0 clears the flag, so a later 1 resets again.
            if (clearSave >= 1)
            {
                if (PlayerPrefs.GetInt("clearedSaveVacuity") <= 0)
                {
                    ResetPlayerPrefs();
                    clearSave = 0;
                    PlayerPrefs.SetInt("clearedSaveVacuity", 1);
                }
            }
            else
            {
                PlayerPrefs.SetInt("clearedSaveVacuity", 0);
            }

            fixedSeason = Config.Bind("General", "Fixed season", false, "Enable/Disable fixed season, it means no random winter/desert selection.").Value;
            winterMode = Config.Bind("General", "Fixed Winter", true, "True means always winter, false means always desert (requires fixed season toggled)").Value;
        }

        internal static void Patch()
        {
            // ??= reuses an existing Harmony instance, so calling Patch again doesn't create a
            // second one.
            Harmony ??= new Harmony("lanrifen.Ce.Vacuity");
            Logger.LogDebug("Starting the patching process...");
            Harmony.PatchAll();
            Logger.LogDebug("Patching process completed!");
        }

        internal static void Unpatch()
        {
            Logger.LogDebug("Starting the unpatching process...");
            // The null-conditional call makes Unpatch do nothing if Patch never ran.
            Harmony?.UnpatchSelf();
            Logger.LogDebug("Unpatching process completed!");
        }

        private static void DisplayWelcomeMessage()
        {
            Logger.LogInfo("Remember there was big ASCII art? ;)");
        }
        public void ResetPlayerPrefs()
        {
            PlayerPrefs.SetInt("Vac_CutsceneIndex", 0);
        }
        /// <summary>
        /// Uses reflection to call each non-public method in this assembly that is marked
        /// RuntimeInitializeOnLoadMethod, running that set-up before Harmony patching begins.
        /// </summary>
        private void NetcodePatcher()
        {
            var types = Assembly.GetExecutingAssembly().GetTypes();
            foreach (var type in types)
            {
                var methods = type.GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
                foreach (var method in methods)
                {
                    var attributes = method.GetCustomAttributes(typeof(RuntimeInitializeOnLoadMethodAttribute), false);
                    if (attributes.Length > 0)
                    {
                        method.Invoke(null, null);
                    }
                }
            }
        }
    }
}
