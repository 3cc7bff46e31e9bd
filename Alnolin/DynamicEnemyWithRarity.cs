/*
 * Wraps an enemy spawn entry so its rarity follows config values. Rarity comes from a weight
 * entry, optionally scaled by a multiplier entry, and is recomputed once on creation and again
 * whenever either entry changes.
 */
using System;
using BepInEx.Configuration;
using UnityEngine;
using Random = System.Random;

namespace Alnolin
{
    internal class DynamicEnemyWithRarity : SpawnableEnemyWithRarity
    {
        public ConfigEntry<int> ConfigEntry { get; private set; }
        public ConfigEntry<int> Multiplier;

        public static DynamicEnemyWithRarity From(ConfigEntry<int> config, EnemyType enemyDef, ConfigEntry<int> mult = null)
        {
            var result = new DynamicEnemyWithRarity 
            {
                enemyType = enemyDef,
                ConfigEntry = config,
                Multiplier = mult,
            };

            result.OnChanged(null, null);
            config.SettingChanged += result.OnChanged;

            if (mult != null)
            {
                mult.SettingChanged += result.OnChanged;
            }

            return result;
        }

        private void OnChanged(object sender, EventArgs args)
        {
            // Negative weights clamp to 0 before scaling; for example, weight 5 with multiplier 3
            // gives rarity 15.
            rarity = Mathf.Max(0, ConfigEntry.Value);

            if (Multiplier != null)
            {
                rarity *= Multiplier.Value;
            }
        }
    }
}
