// Stand-in for the content library's initializers: load the named assets from the calling part's bundle (beside its DLL)
// and register them through LethalLib with their spawn weights ("All:70", "Level:20,Modded:10"), counts and prices.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using LethalLib.Modules;
using SolidLib.Components.Sound;
using SolidLib.Registry;
using UnityEngine;

namespace SolidLib
{
    public class EnemyConfig
    {
        public string Name, AssetName, TerminalNodeAsset, TerminalKeywordAsset, SpawnWeights = "";
        public bool Enabled = true;
        public int MaxSpawnCount = 1;
        public float PowerLevel = 1f;
    }

    public class MapObjectConfig
    {
        public string Name, AssetName;
        public bool Enabled = true, Outside;
        public int SpawnAmount;
    }

    public class ItemConfig
    {
        public string Name, AssetName, SpawnWeights = "";
        public bool Enabled = true, IsShopItem;
        public int ItemCost;
    }

    internal static class Bundles
    {
        private static readonly Dictionary<string, AssetBundle> loaded = new Dictionary<string, AssetBundle>();

        /// <summary>The bundle of that name beside the part's DLL, loaded once; its audio clips join the sound registrar.</summary>
        internal static AssetBundle Load(Assembly part, string bundleName)
        {
            string path = Path.Combine(Path.GetDirectoryName(part.Location), bundleName);
            if (loaded.TryGetValue(path, out var bundle)) return bundle;
            bundle = AssetBundle.LoadFromFile(path);
            if (bundle == null) throw new FileNotFoundException($"Bundle {bundleName} not found beside {part.GetName().Name}", path);
            foreach (var clip in bundle.LoadAllAssets<AudioClip>()) SSoundManager.clips[clip.name] = clip;
            return loaded[path] = bundle;
        }

        internal static T Asset<T>(AssetBundle bundle, string name) where T : UnityEngine.Object =>
            bundle.LoadAsset<T>(name) ?? throw new InvalidDataException($"Asset {name} ({typeof(T).Name}) missing from bundle {bundle.name}");

        /// <summary>"All:70" or "ExperimentationLevel:300,Modded:10": the level kinds LethalLib knows, each with its weight.</summary>
        internal static IEnumerable<(Levels.LevelTypes level, int weight)> Weights(string weights)
        {
            foreach (var entry in (weights ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var parts = entry.Split(':');
                if (parts.Length == 2 && Enum.TryParse(parts[0], true, out Levels.LevelTypes level) && int.TryParse(parts[1], out int weight))
                    yield return (level, weight);
                else
                    Debug.LogWarning($"Unknown spawn weight entry '{entry}'");
            }
        }
    }

    public static class EnemyInitializer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Initialize(string bundleName, List<EnemyConfig> enemies)
        {
            var bundle = Bundles.Load(Assembly.GetCallingAssembly(), bundleName);
            foreach (var config in enemies)
            {
                var enemy = Bundles.Asset<EnemyType>(bundle, config.AssetName);
                Registries.EnemyRegistry[config.Name] = enemy;
                if (!config.Enabled) continue;
                enemy.MaxCount = config.MaxSpawnCount;
                enemy.PowerLevel = config.PowerLevel;
                var node = Bundles.Asset<TerminalNode>(bundle, config.TerminalNodeAsset);
                var keyword = Bundles.Asset<TerminalKeyword>(bundle, config.TerminalKeywordAsset);
                foreach (var (level, weight) in Bundles.Weights(config.SpawnWeights))
                    Enemies.RegisterEnemy(enemy, weight, level, node, keyword);
            }
        }
    }

    public static class MapObjectInitializer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Initialize(string bundleName, List<MapObjectConfig> mapObjects)
        {
            var bundle = Bundles.Load(Assembly.GetCallingAssembly(), bundleName);
            foreach (var config in mapObjects)
            {
                var prefab = Bundles.Asset<GameObject>(bundle, config.AssetName);
                Registries.MapObjectRegistry[config.Name] = prefab;
                // Only inside map objects are registered: up to SpawnAmount of them on a level.
                if (!config.Enabled || config.Outside) continue;
                var spawnable = new SpawnableMapObject { prefabToSpawn = prefab, numberToSpawn = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, config.SpawnAmount)) };
                MapObjects.RegisterMapObject(spawnable, Levels.LevelTypes.All, level => spawnable.numberToSpawn);
            }
        }
    }

    public static class ItemInitializer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Initialize(string bundleName, List<ItemConfig> items)
        {
            var bundle = Bundles.Load(Assembly.GetCallingAssembly(), bundleName);
            foreach (var config in items)
            {
                var item = Bundles.Asset<Item>(bundle, config.AssetName);
                Registries.ItemRegistry[config.Name] = item;
                // A disabled item is neither sold nor spawned as scrap, but stays known to the network (SpawnItem).
                if (!config.Enabled) Items.RegisterItem(item);
                else if (config.IsShopItem) Items.RegisterShopItem(item, config.ItemCost);
                else
                    foreach (var (level, weight) in Bundles.Weights(config.SpawnWeights))
                        Items.RegisterScrap(item, weight, level);
            }
        }
    }
}

namespace SolidLib.Registry
{
    public static class Registries
    {
        public static readonly Dictionary<string, EnemyType> EnemyRegistry = new Dictionary<string, EnemyType>();
        public static readonly Dictionary<string, GameObject> MapObjectRegistry = new Dictionary<string, GameObject>();
        public static readonly Dictionary<string, Item> ItemRegistry = new Dictionary<string, Item>();
    }
}
