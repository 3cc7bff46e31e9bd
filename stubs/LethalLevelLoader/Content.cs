// Stand-in for the level-loading library's content: extended mods holding extended levels, their events, the listeners
// called when a mod's content is loaded, and the game's original content.
using System;
using System.Collections.Generic;

namespace LethalLevelLoader
{
    public class ExtendedMod
    {
        public string ModName = "";
        public string AuthorName = "";
        public List<ExtendedLevel> ExtendedLevels = new List<ExtendedLevel>();
    }

    public class ExtendedLevel
    {
        public SelectableLevel SelectableLevel;
        public ExtendedLevelEvents LevelEvents = new ExtendedLevelEvents();
    }

    public class ExtendedLevelEvents
    {
        public ExtendedEvent onLevelLoaded = new ExtendedEvent();
    }

    public class ExtendedEvent
    {
        private readonly List<Action> listeners = new List<Action>();
        public void AddListener(Action listener) => listeners.Add(listener);
        public void RemoveListener(Action listener) => listeners.Remove(listener);
        public void Invoke() { foreach (var listener in listeners.ToArray()) listener(); }
    }

    public static class AssetBundleLoader
    {
        internal static readonly List<ExtendedMod> ExtendedMods = new List<ExtendedMod>();
        private static readonly List<(Action<ExtendedMod> action, string author, string mod)> listeners = new List<(Action<ExtendedMod>, string, string)>();

        /// <summary>Calls the action with the content of the mod by that author and name once it is loaded.</summary>
        public static void AddOnExtendedModLoadedListener(Action<ExtendedMod> invokedFunction, string extendedModAuthorName = null, string extendedModModName = null)
        {
            listeners.Add((invokedFunction, extendedModAuthorName, extendedModModName));
            foreach (var mod in ExtendedMods.ToArray()) Notify(mod, listeners[listeners.Count - 1]);
        }

        /// <summary>A mod's content (its bundle of levels) is loaded.</summary>
        public static void LoadExtendedMod(ExtendedMod mod)
        {
            ExtendedMods.Add(mod);
            foreach (var listener in listeners.ToArray()) Notify(mod, listener);
        }

        private static void Notify(ExtendedMod mod, (Action<ExtendedMod> action, string author, string mod) listener)
        {
            if ((listener.author == null || listener.author == mod.AuthorName) && (listener.mod == null || listener.mod == mod.ModName)) listener.action(mod);
        }
    }

    public static class OriginalContent
    {
        /// <summary>The game's own items.</summary>
        public static List<Item> Items => StartOfRound.Instance?.allItemsList?.itemsList ?? new List<Item>();
    }
}
