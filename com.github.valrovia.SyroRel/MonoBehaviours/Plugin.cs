/*
 * Loads the syrorel asset bundle from the plug-in's folder at startup and registers each Item
 * asset in it as scrap on every moon. It keeps the instance and logger static for other code.
 */
using System.IO;
using BepInEx;
using BepInEx.Logging;
using LethalLib.Modules;
using UnityEngine;

namespace com.github.valrovia.SyroRel.MonoBehaviours;

/// <summary>
/// The plug-in: loads the items from its bundle and registers them as scrap.
/// </summary>
[BepInPlugin(PluginGuid, PluginName, PluginVersion)]
[BepInDependency("evaisa.lethallib")]
public class Plugin : BaseUnityPlugin
{
    public const string PluginGuid = "com.github.valrovia.SyroRel";
    public const string PluginName = "SyroRel";
    public const string PluginVersion = "1.0.0";

    public static Plugin Instance { get; private set; }

    internal static ManualLogSource logger;

    private void Awake()
    {
        Instance = this;
        logger = Logger;

        // The bundle file must sit beside this assembly, or LoadFromFile returns null.
        AssetBundle bundle = AssetBundle.LoadFromFile(Path.Combine(Path.GetDirectoryName(Info.Location), "syrorel"));
        foreach (Item item in bundle.LoadAllAssets<Item>())
        {
            // Every item gets the same rarity, 30, on all level types.
            Items.RegisterScrap(item, 30, Levels.LevelTypes.All);
        }

        logger.LogInfo($"{PluginName} v{PluginVersion} has loaded!");
    }

    public void LogInfoExtended(object data)
    {
        logger.LogInfo(data);
    }
}
