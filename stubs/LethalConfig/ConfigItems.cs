// Stand-in for the in-game config menu library: the menu's items and the manager that lists them.
using System;
using System.Collections.Generic;
using BepInEx.Configuration;

namespace LethalConfig
{
    public static class LethalConfigManager
    {
        /// <summary>Every item added to the menu, in order.</summary>
        public static readonly List<ConfigItems.BaseConfigItem> Items = new List<ConfigItems.BaseConfigItem>();

        /// <summary>
        /// Here the item is only appended to one flat list, unlike LethalConfig, which files each
        /// item under the mod of the calling assembly.
        /// </summary>
        public static void AddConfigItem(ConfigItems.BaseConfigItem configItem) => Items.Add(configItem);
    }
}

namespace LethalConfig.ConfigItems.Options
{
    public class BaseOptions
    {
        public bool RequiresRestart { get; set; }
    }

    public class IntSliderOptions : BaseOptions
    {
        public int Min { get; set; }
        public int Max { get; set; } = 100;
    }
}

namespace LethalConfig.ConfigItems
{
    using Options;

    public abstract class BaseConfigItem
    {
        public ConfigEntryBase BaseConfigEntry { get; }
        public BaseOptions Options { get; }
        public string Section { get; protected set; }
        public string Name { get; protected set; }
        public string Description { get; protected set; }
        public bool RequiresRestart => Options.RequiresRestart;

        protected BaseConfigItem(ConfigEntryBase entry, BaseOptions options)
        {
            BaseConfigEntry = entry;
            Options = options;
            Section = entry?.Definition.Section;
            Name = entry?.Definition.Key;
            Description = entry?.Description.Description;
        }
    }

    public abstract class BaseValueConfigItem<T> : BaseConfigItem
    {
        public ConfigEntry<T> Entry => (ConfigEntry<T>)BaseConfigEntry;
        protected BaseValueConfigItem(ConfigEntry<T> entry, BaseOptions options) : base(entry, options) { }
    }

    public class IntSliderConfigItem : BaseValueConfigItem<int>
    {
        public IntSliderConfigItem(ConfigEntry<int> entry, IntSliderOptions options) : base(entry, options) { }
    }

    public class IntInputFieldConfigItem : BaseValueConfigItem<int>
    {
        public IntInputFieldConfigItem(ConfigEntry<int> entry, bool requiresRestart = true) : base(entry, new BaseOptions { RequiresRestart = requiresRestart }) { }
    }

    public class BoolCheckBoxConfigItem : BaseValueConfigItem<bool>
    {
        public BoolCheckBoxConfigItem(ConfigEntry<bool> entry, bool requiresRestart = true) : base(entry, new BaseOptions { RequiresRestart = requiresRestart }) { }
    }

    public class TextInputFieldConfigItem : BaseValueConfigItem<string>
    {
        public TextInputFieldConfigItem(ConfigEntry<string> entry, bool requiresRestart = true) : base(entry, new BaseOptions { RequiresRestart = requiresRestart }) { }
    }

    /// <summary>A button in the menu: pressing it runs its handler.</summary>
    public class GenericButtonConfigItem : BaseConfigItem
    {
        public string ButtonText { get; }
        public Action ButtonHandler { get; }

        public GenericButtonConfigItem(string section, string name, string description, string buttonText, Action buttonHandler) : base(null, new BaseOptions())
        {
            Section = section;
            Name = name;
            Description = description;
            ButtonText = buttonText;
            ButtonHandler = buttonHandler;
        }
    }
}
