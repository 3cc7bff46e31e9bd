// Stand-in for the enemy skin registry: skins, their skinners and default moon weights; a spawned enemy gets one of the
// skins registered for it, picked by the weights of the current moon against the vanilla look's weight.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AntlerShed.SkinRegistry
{
    public interface Skin
    {
        string Label { get; }
        string Id { get; }
        string EnemyId { get; }
        Texture2D Icon { get; }
        Skinner CreateSkinner();
    }

    public interface Skinner
    {
        void Apply(GameObject enemy);
        void Remove(GameObject enemy);
    }

    public class DefaultSkinConfigEntry
    {
        public string MoonId { get; }
        public float Frequency { get; }
        public DefaultSkinConfigEntry(string moonId, float frequency) { MoonId = moonId; Frequency = frequency; }
    }

    public class DefaultSkinConfigData
    {
        public DefaultSkinConfigEntry[] DefaultEntries { get; }
        public float DefaultFrequency { get; }
        public float VanillaFallbackFrequency { get; }

        public DefaultSkinConfigData(DefaultSkinConfigEntry[] defaultEntries, float defaultFrequency = 0f, float vanillaFallbackFrequency = 1f)
        {
            DefaultEntries = defaultEntries;
            DefaultFrequency = defaultFrequency;
            VanillaFallbackFrequency = vanillaFallbackFrequency;
        }
    }

    public static class EnemySkinRegistry
    {
        /// <summary>The game's enemies by the ids skins name them with.</summary>
        private static readonly Dictionary<string, string> vanillaEnemies = new Dictionary<string, string>
        {
            ["Puffer"] = "LethalCompany.SporeLizard",
            ["ForestGiant"] = "LethalCompany.ForestKeeper",
            ["Butler"] = "LethalCompany.Butler",
        };

        public static List<(Skin skin, DefaultSkinConfigData config)> Skins { get; } = new List<(Skin, DefaultSkinConfigData)>();

        public static void RegisterSkin(Skin skin, DefaultSkinConfigData defaultConfig = null)
        {
            Skins.Add((skin, defaultConfig ?? new DefaultSkinConfigData(new DefaultSkinConfigEntry[0])));
        }

        internal static void ApplySkin(EnemyAI enemy)
        {
            string name = enemy.enemyType?.enemyName ?? "";
            // Only three enemy names are mapped to registry ids in this stub, and any other
            // enemyName is compared with skin EnemyIds as it stands, whereas the registry has ids
            // for all the game's enemies.
            string id = vanillaEnemies.TryGetValue(name, out var vanilla) ? vanilla : name;
            string moon = RoundManager.Instance?.currentLevel?.PlanetName;
            var weighted = Skins.Where(s => s.skin.EnemyId == id)
                .Select(s => (s.skin, weight: s.config.DefaultEntries.FirstOrDefault(e => e.MoonId == moon)?.Frequency ?? s.config.DefaultFrequency))
                .Where(s => s.weight > 0f).ToList();
            if (weighted.Count == 0) return;
            float vanillaWeight = Skins.First(s => s.skin.EnemyId == id).config.VanillaFallbackFrequency;
            float roll = Random.Range(0f, weighted.Sum(s => s.weight) + vanillaWeight);
            foreach (var (skin, weight) in weighted)
            {
                if (roll < weight) { skin.CreateSkinner().Apply(enemy.gameObject); return; }
                roll -= weight;
            }
        }
    }
}
