/*
 * BepInEx entry point. On Awake it binds the config entries, applies the Harmony patches declared
 * in HarmonyPatches, and loads the asset bundle file lorrolorship2story into the static bundle
 * field for other code to use.
 */
using BepInEx;
using BepInEx.Logging;
using System.Reflection;
using System.IO;
using HarmonyLib;
using UnityEngine;

[BepInPlugin(GUID, NAME, VERSION)]
public class Plugin : BaseUnityPlugin
{
    private const string GUID = "LorrolorDorritro.2StoryShip";
    private const string NAME = "Lorrolor Dorritro - 2 sToRy ShIp";
    private const string VERSION = "0.5.5";
    public static ManualLogSource mls;
    public static AssetBundle bundle;
    private readonly Harmony harmony = new Harmony(GUID);
    private static Plugin instance;

    private void Awake()
    {
        instance = this;
        // Config is bound before patching, so the static entries exist before any patched method
        // can read them.
        TwoStoryShipConfig.SetupConfig(Config);
        mls = BepInEx.Logging.Logger.CreateLogSource("2 sToRy ShiP");
        mls = Logger;
        harmony.PatchAll(typeof(HarmonyPatches));
        // The path is built from this assembly's own location, so the bundle file must sit in the
        // same folder as the plugin DLL; AssetBundle.LoadFromFile returns null if it cannot load
        // it.
        var fileLocation = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "lorrolorship2story");
        bundle = AssetBundle.LoadFromFile(fileLocation);
        Logger.LogInfo($"2-Story Ship Mod loading wowow");
    }
}
