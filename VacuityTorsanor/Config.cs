/*
 * Binds the mod's settings into a BepInEx config file, with autosave held off during binding, then
 * drops file entries that are no longer bound and saves once.
 */
using System.Collections.Generic;
using System.Reflection;
using BepInEx.Configuration;
using HarmonyLib;

internal class Config
{
    private readonly ConfigFile configFile;

    public readonly ConfigEntry<int> clearPlayerPrefs;
    private ConfigEntry<T> NewEntry<T>(string key, T defaultVal, string desc) => this.NewEntry<T>(Config.Category.MAIN, key, defaultVal, desc);

    private ConfigEntry<T> NewEntry<T>(Config.Category category, string key, T defaultVal, string desc) => configFile.Bind<T>(category.Value, key, defaultVal, desc);

    public Config(ConfigFile cfg)
    {
        configFile = cfg;
        // With autosave off, no Bind below writes the file; the single Save at the end does, and
        // autosave is turned back on after it.
        cfg.SaveOnConfigSet = false;
        clearPlayerPrefs = NewEntry<int>(Config.Category.MAIN, "setClearPlayerPrefs", 0, "Clear Moon Save");
        ClearOrphanedEntries(cfg);
        cfg.Save();
        cfg.SaveOnConfigSet = true;
    }

    private static void ClearOrphanedEntries(ConfigFile cfg)
    {
        // OrphanedEntries is not public, so it is read through reflection; clearing it keeps
        // settings that no code binds from being written back on Save.
        PropertyInfo property = AccessTools.Property(typeof(ConfigFile), "OrphanedEntries");
        Dictionary<ConfigDefinition, string> orphanedEntries = (Dictionary<ConfigDefinition, string>)property.GetValue(cfg);
        orphanedEntries.Clear();
    }

    public struct Category(string value)
    {
        public static Config.Category MAIN => new("- Main Config Settings -");
        public string Value { get; private set; } = value;
    }
}
