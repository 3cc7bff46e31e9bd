/*
 * BepInEx entry point that sets up the mod in a fixed order: configuration, netcode
 * initialization, asset loading, then one Harmony patch class at a time, plus optional steps for
 * the soft-dependent skin and weather registries. An exception in any step is logged and skips
 * every step after it. OnBozoros is the flag the patches check: a LethalLevelLoader listener sets
 * it when the mod's level loads, and LeavePatch clears it.
 */
using System;
using System.IO;
using System.Reflection;
using BepInEx;
using BepInEx.Logging;
using Bozoros.Compatibility;
using Bozoros.Patches;
using Bozoros.Skins;
using HarmonyLib;
using LethalLevelLoader;
using LethalLib.Modules;
using UnityEngine;

namespace Bozoros
{
    [BepInPlugin(GUID, PLUGIN_NAME, VERSION)]
    [BepInDependency("imabatby.lethallevelloader", "1.3.13")]
    [BepInDependency("antlershed.lethalcompany.enemyskinregistry", BepInDependency.DependencyFlags.SoftDependency)]
    [BepInDependency("mrov.WeatherRegistry", BepInDependency.DependencyFlags.SoftDependency)]

    public class Plugin : BaseUnityPlugin
    {
        internal const string GUID = "PelbeRex.Bozoros";
        internal const string PLUGIN_NAME = "BozorosPlugin";
        internal const string VERSION = "2.2.2";
        
        internal static ManualLogSource StaticLogger { get; private set; } = null!;
        internal static Harmony Harmony { get; private set; } = null!;
        public static Config Settings { get; private set; } = null!;
        public static AssetBundle? BozorosStuff { get; private set; }
        public static Texture2D? BozorosIcon { get; private set; }
        public static bool OnBozoros { get; internal set; }

        private void Awake()
        {
            // Assigned first so the catch block can log a failure in any later step.
            StaticLogger = Logger;

            try
            {
                Settings = new Config(Config);
                Harmony = new Harmony(GUID);
                
                NetcodePatcher();
                // Runs before the patches are applied, so the candy cane assets that
                // KnifeReplacePatch reads are already in place.
                LoadAssets();
                Harmony.PatchAll(typeof(LoadPatch));
                Harmony.PatchAll(typeof(LeavePatch));
                Harmony.PatchAll(typeof(PopcornNestPatch));
                Harmony.PatchAll(typeof(GrinchHornetsPatch));
                Harmony.PatchAll(typeof(KnifeReplacePatch));
                Harmony.PatchAll(typeof(OpenGiftPatch));
                
                // Each optional step runs only when its compatibility class reports the soft
                // dependency as enabled.
                if (EnemySkinRegistryCompatibility.Enabled) EnemySkinRegistryCompatibility.RegisterSkins();
                if (WeatherRegistryCompatibility.Enabled) Harmony.PatchAll(typeof(WeatherRegistryCompatibility));
    
                StaticLogger?.LogInfo("'BozorosPlugin' loaded!");
            } 
            catch (Exception ex)
            {
                StaticLogger.LogError($"Error while initializing '{PLUGIN_NAME}': {ex}");
            }
        }

        private void LoadAssets()
        {
            // The callback fires for the extended mod with the given author and mod names, and
            // hooks the load event of its first extended level to set OnBozoros.
            AssetBundleLoader.AddOnExtendedModLoadedListener(bozorosExtended =>
            {
                bozorosExtended.ExtendedLevels[0]?.LevelEvents.onLevelLoaded.AddListener(
                    () => OnBozoros = true);
            }, "PelbeRex", "Bozoros");
            
            // The bundle is read from an AssetBundles folder next to the plugin DLL; if it fails
            // to load, every asset below becomes null through the null-conditional calls.
            BozorosStuff = AssetBundle.LoadFromFile(
                Path.Combine(Path.GetDirectoryName(Info.Location)!, "AssetBundles", "bozorosstuff"));
            BozorosIcon = BozorosStuff?.LoadAsset<Texture2D>("Assets/LethalCompany/Mods/Bozoros/Scenes/BozorosScene/BozorosIcon.png");
            
            // The candy cane is also what kitchen knives on this moon become, so it is loaded
            // whether or not the skin registry is present.
            SantaButler.CandyCaneMesh = BozorosStuff?.LoadAsset<Mesh>("Assets/LethalCompany/Mods/Bozoros/Mesh/Xmas_CandyCane_Knife.fbx");
            SantaButler.CandyCaneMaterial = BozorosStuff?.LoadAsset<Material>("Assets/LethalCompany/Mods/Bozoros/Materials/Motif3Mat.mat");

            var balloonPrefab = BozorosStuff?.LoadAsset<GameObject>("Assets/LethalCompany/Mods/Bozoros/Prefabs/Xmas_GrabbableBalloon.prefab");
            
            // The balloon is registered as a network prefab only when the bundle contains it.
            if (balloonPrefab != null)
            {
                NetworkPrefabs.RegisterNetworkPrefab(balloonPrefab);
            }
        }

        private static void NetcodePatcher()
        {
            // Scans every type in this assembly and invokes each non-public method marked
            // RuntimeInitializeOnLoadMethod as a static call with no arguments, so that
            // initialization runs while the plugin loads.
            foreach (var type in Assembly.GetExecutingAssembly().GetTypes())
            {
                foreach (var method in type.GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static))
                {
                    if (method.GetCustomAttributes(typeof(RuntimeInitializeOnLoadMethodAttribute), false).Length > 0)
                    {
                        method.Invoke(null, null);
                    }
                }
            }
        }
    }
}
