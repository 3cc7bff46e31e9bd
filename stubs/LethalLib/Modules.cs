// Stand-in for the content-registration library's modules: what is registered is added to the game's levels, terminal,
// store, item and unlockable lists and network prefabs when the game starts (StartOfRound.Awake, Terminal.Awake, GameNetworkManager.Start).
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using Unity.Netcode;
using UnityEngine;

namespace LethalLib.Modules
{
    public class Levels
    {
        /// <summary>
        /// This stub has no flag for each moon, and Vanilla is a single bit of its own, unlike
        /// LethalLib, where Vanilla combines one flag for each of the game's moons.
        /// </summary>
        [Flags]
        public enum LevelTypes { None = 1, Vanilla = 2, Modded = 1024, All = -1 }

        /// <summary>
        /// The level argument is ignored here: All, or any value with the Vanilla or Modded bit
        /// (Modded alone included), selects every level, and None alone selects none, unlike
        /// LethalLib, which matches each level's name against the flags.
        /// </summary>
        internal static bool Selects(LevelTypes types, SelectableLevel level) => types == LevelTypes.All || (types & (LevelTypes.Vanilla | LevelTypes.Modded)) != 0;
    }

    public class NetworkPrefabs
    {
        internal static readonly List<GameObject> prefabs = new List<GameObject>();

        public static void RegisterNetworkPrefab(GameObject prefab)
        {
            if (prefab != null && !prefabs.Contains(prefab)) prefabs.Add(prefab);
        }
    }

    public class Enemies
    {
        public enum SpawnType { Default, Daytime, Outside }

        public class SpawnableEnemy
        {
            public EnemyType enemy;
            public int rarity;
            public Levels.LevelTypes spawnLevels;
            public SpawnType spawnType;
            public TerminalNode terminalNode;
            public TerminalKeyword infoKeyword;
        }

        public static readonly List<SpawnableEnemy> spawnableEnemies = new List<SpawnableEnemy>();

        public static void RegisterEnemy(EnemyType enemy, int rarity, Levels.LevelTypes levelFlags, SpawnType spawnType, TerminalNode infoNode = null, TerminalKeyword infoKeyword = null)
        {
            NetworkPrefabs.RegisterNetworkPrefab(enemy.enemyPrefab);
            spawnableEnemies.Add(new SpawnableEnemy { enemy = enemy, rarity = rarity, spawnLevels = levelFlags, spawnType = spawnType, terminalNode = infoNode, infoKeyword = infoKeyword });
        }

        public static void RegisterEnemy(EnemyType enemy, int rarity, Levels.LevelTypes levelFlags, TerminalNode infoNode = null, TerminalKeyword infoKeyword = null) =>
            RegisterEnemy(enemy, rarity, levelFlags, enemy.isDaytimeEnemy ? SpawnType.Daytime : enemy.isOutsideEnemy ? SpawnType.Outside : SpawnType.Default, infoNode, infoKeyword);
    }

    public class Items
    {
        public class ScrapItem { public Item item; public int rarity; public Levels.LevelTypes spawnLevels; }
        public class ShopItem { public Item item; public TerminalNode buyNode1, buyNode2, itemInfo; public int price; }

        public static readonly List<ScrapItem> scrapItems = new List<ScrapItem>();
        public static readonly List<ShopItem> shopItems = new List<ShopItem>();
        public static readonly List<Item> plainItems = new List<Item>();

        public static void RegisterScrap(Item spawnableItem, int rarity, Levels.LevelTypes levelFlags)
        {
            NetworkPrefabs.RegisterNetworkPrefab(spawnableItem.spawnPrefab);
            scrapItems.Add(new ScrapItem { item = spawnableItem, rarity = rarity, spawnLevels = levelFlags });
        }

        public static void RegisterShopItem(Item shopItem, TerminalNode buyNode1 = null, TerminalNode buyNode2 = null, TerminalNode itemInfo = null, int price = -1)
        {
            NetworkPrefabs.RegisterNetworkPrefab(shopItem.spawnPrefab);
            if (price >= 0) shopItem.creditsWorth = price;
            shopItems.Add(new ShopItem { item = shopItem, buyNode1 = buyNode1, buyNode2 = buyNode2, itemInfo = itemInfo, price = shopItem.creditsWorth });
        }

        public static void RegisterShopItem(Item shopItem, int price = -1) => RegisterShopItem(shopItem, null, null, null, price);

        public static void RegisterItem(Item plainItem)
        {
            NetworkPrefabs.RegisterNetworkPrefab(plainItem.spawnPrefab);
            plainItems.Add(plainItem);
        }
    }

    public enum StoreType { None, ShipUpgrade, Decor }

    public class Unlockables
    {
        public class RegisteredUnlockable { public UnlockableItem unlockable; public StoreType storeType; public TerminalNode buyNode1, buyNode2, itemInfo; public int price; }

        public static readonly List<RegisteredUnlockable> registeredUnlockables = new List<RegisteredUnlockable>();

        /// <summary>An unlockable sold in the store gets a buy node with its price; decor is shown through its shop selection node.</summary>
        public static void RegisterUnlockable(UnlockableItem unlockable, StoreType storeType = StoreType.None, TerminalNode buyNode1 = null, TerminalNode buyNode2 = null, TerminalNode itemInfo = null, int price = -1)
        {
            if (unlockable.prefabObject != null) NetworkPrefabs.RegisterNetworkPrefab(unlockable.prefabObject);
            if (storeType != StoreType.None)
            {
                if (buyNode1 == null)
                {
                    buyNode1 = ScriptableObject.CreateInstance<TerminalNode>();
                    buyNode1.name = buyNode1.creatureName = unlockable.unlockableName;
                }
                if (price >= 0) buyNode1.itemCost = price;
                if (storeType == StoreType.Decor) unlockable.shopSelectionNode = buyNode1;
            }
            registeredUnlockables.Add(new RegisteredUnlockable { unlockable = unlockable, storeType = storeType, buyNode1 = buyNode1, buyNode2 = buyNode2, itemInfo = itemInfo, price = buyNode1?.itemCost ?? price });
        }

        public static void RegisterUnlockable(UnlockableItem unlockable, StoreType storeType, int cost) => RegisterUnlockable(unlockable, storeType, null, null, null, cost);
    }

    /// <summary>The patches that hand the registered content to the game as it starts.</summary>
    internal static class Hooks
    {
        [HarmonyPatch(typeof(StartOfRound), "Awake")]
        [HarmonyPostfix]
        private static void AddToLevels(StartOfRound __instance)
        {
            foreach (var level in __instance.levels)
            {
                foreach (var e in Enemies.spawnableEnemies.Where(e => Levels.Selects(e.spawnLevels, level)))
                {
                    var list = e.spawnType == Enemies.SpawnType.Daytime ? level.DaytimeEnemies : e.spawnType == Enemies.SpawnType.Outside ? level.OutsideEnemies : level.Enemies;
                    if (!list.Any(x => x.enemyType == e.enemy)) list.Add(new SpawnableEnemyWithRarity { enemyType = e.enemy, rarity = e.rarity });
                }
                foreach (var s in Items.scrapItems.Where(s => Levels.Selects(s.spawnLevels, level)))
                    if (!level.spawnableScrap.Any(x => x.spawnableItem == s.item)) level.spawnableScrap.Add(new SpawnableItemWithRarity { spawnableItem = s.item, rarity = s.rarity });
            }
            foreach (var item in Items.scrapItems.Select(s => s.item).Concat(Items.shopItems.Select(s => s.item)).Concat(Items.plainItems))
                if (!__instance.allItemsList.itemsList.Contains(item)) __instance.allItemsList.itemsList.Add(item);
            foreach (var u in Unlockables.registeredUnlockables)
            {
                if (!__instance.unlockablesList.unlockables.Contains(u.unlockable)) __instance.unlockablesList.unlockables.Add(u.unlockable);
                if (u.buyNode1 != null) u.buyNode1.shipUnlockableID = __instance.unlockablesList.unlockables.IndexOf(u.unlockable);
            }
        }

        [HarmonyPatch(typeof(Terminal), "Awake")]
        [HarmonyPostfix]
        private static void AddToTerminal(Terminal __instance)
        {
            foreach (var e in Enemies.spawnableEnemies.Where(e => e.terminalNode != null && !__instance.enemyFiles.Contains(e.terminalNode)))
            {
                e.terminalNode.creatureFileID = __instance.enemyFiles.Count;
                __instance.enemyFiles.Add(e.terminalNode);
                if (e.infoKeyword != null) __instance.terminalNodes.allKeywords = __instance.terminalNodes.allKeywords.Append(e.infoKeyword).ToArray();
            }
            var buyable = __instance.buyableItemsList.ToList();
            // Shop items are only appended to the buyable list here and get no buy nodes or
            // keywords, unlike LethalLib, which creates the missing buy nodes and a buy keyword
            // for each one.
            foreach (var s in Items.shopItems.Where(s => !buyable.Contains(s.item))) buyable.Add(s.item);
            __instance.buyableItemsList = buyable.ToArray();
            foreach (var u in Unlockables.registeredUnlockables.Where(u => u.buyNode1 != null && !__instance.terminalNodes.terminalNodes.Contains(u.buyNode1)))
                __instance.terminalNodes.terminalNodes.Add(u.buyNode1);
        }

        [HarmonyPatch(typeof(GameNetworkManager), "Start")]
        [HarmonyPostfix]
        private static void RegisterPrefabs()
        {
            foreach (var prefab in NetworkPrefabs.prefabs)
                if (NetworkManager.Singleton != null && !NetworkManager.Singleton.NetworkConfig.Prefabs.Contains(prefab)) NetworkManager.Singleton.AddNetworkPrefab(prefab);
        }
    }
}
