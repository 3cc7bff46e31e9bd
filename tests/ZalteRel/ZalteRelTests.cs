/*
 * Tests for the LethalLib furniture pack. They cover its config file, the unlockables and store
 * entries it registers, and the Harmony patches that read item indices, move the fire exit
 * teleport and count ornaments on level load, and drop hives and gifts each hour. RegisterWith
 * restarts the plug-in under changed settings, then sets every config entry back to its default.
 * Patch state is private static fields on the HarmonyPatches type, read by reflection through
 * PatchField. Tests that change round state undo it in finally blocks, because GameFixture.Round
 * is shared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using LethalLib.Modules;
using Unity.Netcode;
using UnityEngine;
using Xunit;
using ZalteRel;
using Object = UnityEngine.Object;

namespace Tests.ZalteRelPart
{
    public class ZalteRelTests
    {
        private const string Guid = "LorrolorDorritro.furniturePack0";
        /// <summary>
        /// The patch class is looked up by name in the plug-in's assembly, so renaming it makes
        /// every PatchField call fail.
        /// </summary>
        private static readonly Type Patches = typeof(Plugin).Assembly.GetType("HarmonyPatches");
        /// <summary>
        /// The 21 furniture names with their default prices. Every registration test counts against
        /// this table.
        /// </summary>
        private static readonly Dictionary<string, int> DefaultPrices = new Dictionary<string, int>
        {
            ["Workshop 1"] = 100, ["Work Table 1"] = 60, ["Wide Cabinet"] = 50, ["Fire Exit"] = 2000, ["Blue Gate"] = 50, ["Sliding Door"] = 50,
            ["Smooth Door"] = 50, ["Wordless Door"] = 50, ["Smooth Wall"] = 35, ["Vanilla Wall"] = 35, ["Wireframe Wall"] = 35, ["Tiny Window Wall"] = 35,
            ["Twin Bed"] = 150, ["Large Tree"] = 250, ["Large Xmas Tree"] = 250, ["Bench Table"] = 70, ["Fern"] = 40, ["Xmas Fern"] = 40,
            ["Decorated Xmas Tree"] = 250, ["Fireplace"] = 100, ["Weight Bench Mannequin"] = 60,
        };

        /// <summary>
        /// Invokes a parameterless instance method by name, public or not. An unknown name ends in
        /// a NullReferenceException from Invoke.
        /// </summary>
        private static object Call(object target, string method) =>
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, null);

        private static T PatchField<T>(string name) => (T)Patches.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);

        [Fact]
        public void ConfigIsWrittenAndReadBack()
        {
            GameFixture.Load();
            string path = GameFixture.ConfigPath(Guid);
            string text = File.ReadAllText(path);
            // Counts value lines only, by their " = " separator, skipping lines that start with #.
            Assert.Equal(19, File.ReadAllLines(path).Count(l => l.Contains(" = ") && !l.StartsWith("#")));
            Assert.Contains("Items From Trees Chance = 2", text);
            try
            {
                File.WriteAllText(path, text.Replace("Fire Exit Cost = 2000", "Fire Exit Cost = 1500"));
                Plugin.instance.Config.Reload();
                Assert.Equal(1500, LorrolorUtilFurnitureConfig.fireExit0Cost.Value);
            }
            finally
            {
                // The original text is written back and reloaded, even if an assertion fails, so
                // later tests read the defaults.
                File.WriteAllText(path, text);
                Plugin.instance.Config.Reload();
            }
        }

        [Fact]
        public void DefaultsRegisterEveryFurnitureAsShipUpgradeAtItsPrice()
        {
            var round = GameFixture.Round;
            // Other tests register again through RegisterWith, so names may repeat in the list.
            // Only the first entry for each name, from the initial load, is checked.
            var first = Unlockables.registeredUnlockables.Where(u => DefaultPrices.ContainsKey(u.unlockable.unlockableName))
                .GroupBy(u => u.unlockable.unlockableName).Select(g => g.First()).ToList();
            Assert.Equal(21, first.Count);
            foreach (var u in first)
            {
                Assert.Equal(StoreType.ShipUpgrade, u.storeType);
                Assert.Equal(DefaultPrices[u.unlockable.unlockableName], u.buyNode1.itemCost);
                Assert.Contains(u.unlockable, round.Ship.unlockablesList.unlockables);
                Assert.Contains(u.buyNode1, round.Terminal.terminalNodes.terminalNodes);
                Assert.True(NetworkManager.Singleton.NetworkConfig.Prefabs.Contains(u.unlockable.prefabObject));
            }
        }

        /// <summary>Starts the plug-in again with other settings, as a restart after editing the config does; returns what it registered.</summary>
        private static List<Unlockables.RegisteredUnlockable> RegisterWith(Action setup)
        {
            GameFixture.Load();
            int before = Unlockables.registeredUnlockables.Count;
            // Removes the patches under this Guid before Awake runs again, so that patching does
            // not pile up on top of the earlier patches.
            new Harmony(Guid).UnpatchSelf();
            try
            {
                setup();
                Call(Plugin.instance, "Awake");
            }
            finally
            {
                // Every entry goes back to its default even if setup or Awake throws, so the next
                // test starts from the default settings.
                foreach (var entry in Plugin.instance.Config.Values) entry.BoxedValue = entry.DefaultValue;
            }
            // Skip(before) returns only what this restart added.
            return Unlockables.registeredUnlockables.Skip(before).ToList();
        }

        [Fact]
        public void RotationMakesFurnitureDecorNotAlwaysInStock()
        {
            // Turning alwaysStock off marks every furniture asset as not always in stock. Every
            // item except Fire Exit moves to Decor, with its price on the shop selection node.
            // Fire Exit stays a ship upgrade.
            var registered = RegisterWith(() => LorrolorUtilFurnitureConfig.alwaysStock.Value = false);
            Assert.Equal(21, registered.Count);
            Assert.All(Furniture, u => Assert.False(u.alwaysInStock));
            foreach (var u in registered.Where(u => u.unlockable.unlockableName != "Fire Exit"))
            {
                Assert.Equal(StoreType.Decor, u.storeType);
                Assert.Equal(DefaultPrices[u.unlockable.unlockableName], u.unlockable.shopSelectionNode.itemCost);
            }
            Assert.Equal(StoreType.ShipUpgrade, registered.Single(u => u.unlockable.unlockableName == "Fire Exit").storeType);
        }

        /// <summary>
        /// Type 0 uses the FireExit0 folder itself, while 1 and 2 use its Exit and Entrance
        /// subfolders. The price stays 2000 for every type.
        /// </summary>
        [Theory]
        [InlineData(0, "")]
        [InlineData(1, "Exit/")]
        [InlineData(2, "Entrance/")]
        public void FireExitTypePicksItsPrefab(int type, string folder)
        {
            string prefab = "Assets/LorrolorFurniture/Prefab/FireExit0/" + folder + "FireExit0.prefab";
            var registered = RegisterWith(() => LorrolorUtilFurnitureConfig.fireExit0Type.Value = type);
            var fireExit = registered.Single(u => u.unlockable.unlockableName == "Fire Exit");
            Assert.Same(Plugin.bundle.LoadAsset<GameObject>(prefab), fireExit.unlockable.prefabObject);
            Assert.Equal(2000, fireExit.price);
        }

        /// <summary>
        /// The counts show what each toggle removes from the 21 items: walls take 8, leaving 13,
        /// and XMAS decor and the fire exit take 1 each. The listed names are samples checked to be
        /// absent.
        /// </summary>
        [Theory]
        [InlineData("Enable Walls", 13, "Blue Gate", "Sliding Door", "Smooth Wall", "Tiny Window Wall")]
        [InlineData("Enable XMAS Decor", 20, "Decorated Xmas Tree")]
        [InlineData("Enable Fire Exit", 20, "Fire Exit")]
        public void ToggleOffLeavesItsFurnitureOut(string toggle, int count, params string[] left)
        {
            var registered = RegisterWith(() => Plugin.instance.Config["Store Toggle", toggle].BoxedValue = false);
            Assert.Equal(count, registered.Count);
            Assert.DoesNotContain(registered, u => left.Contains(u.unlockable.unlockableName));
        }

        [Fact]
        public void StartFindsTheHiveAndGiftIndices()
        {
            var round = GameFixture.Round;
            var items = round.Ship.allItemsList.itemsList;
            Item gift = ScriptableObject.CreateInstance<Item>(), hive = ScriptableObject.CreateInstance<Item>();
            (gift.itemName, hive.itemName) = ("Gift", "Hive");
            items.Add(gift);
            items.Add(hive);
            try
            {
                Call(round.Ship, "Start");
                // Hive is added last and Gift before it, so the expected array, Count-1 and then
                // Count-2, shows that index 0 holds the hive and index 1 the gift.
                Assert.Equal(new[] { items.Count - 1, items.Count - 2 }, PatchField<int[]>("itemIndex"));
            }
            finally
            {
                items.Remove(gift);
                items.Remove(hive);
                // Start runs again after the test items are removed, so the indices point back at
                // the list's own items.
                Call(round.Ship, "Start");
            }
            // After the rerun, the indices name items called Hive and Gift that were already in
            // the list.
            Assert.Equal(new[] { "Hive", "Gift" }, PatchField<int[]>("itemIndex").Select(i => items[i].itemName));
        }

        /// <summary>
        /// The furniture unlockables as stored in the asset bundle, the same list the registration
        /// tests compare against.
        /// </summary>
        private static List<UnlockableItem> Furniture => Plugin.bundle.LoadAsset<UnlockablesList>("Assets/LorrolorFurniture/Asset/Furniture.asset").unlockables;

        private static GameObject Place(string unlockableName)
        {
            var go = Object.Instantiate(Furniture.Single(u => u.unlockableName == unlockableName).prefabObject, new Vector3(-300f, 0f, 0f), Quaternion.identity);
            go.GetComponent<NetworkObject>().Spawn();
            return go;
        }

        [Fact]
        public void BeforeALevelLoadsTheFireExitMovesAndOrnamentsCount()
        {
            var round = GameFixture.Round;
            var environment = new GameObject("Environment");
            var teleports = new GameObject("Teleports");
            teleports.transform.SetParent(environment.transform);
            var fireExit = Place("Fire Exit");
            var tree = Place("Decorated Xmas Tree");
            for (int i = 0; i < 3; i++) new GameObject("Ornament").transform.SetParent(tree.transform.Find("TreeXMAS0"));
            // The teleport is kept by reference, because landing moves it out from under the fire
            // exit prefab.
            var teleport = fireExit.transform.Find("Teleport/EntranceTeleportShip0").parent;
            try
            {
                round.Land(round.Ship.levels[1]);
                Assert.Same(teleports.transform, teleport.parent);
                // Three ornaments give a count of 24, so each ornament adds 8.
                Assert.Equal(3 * 8, PatchField<int>("ornament"));
            }
            finally
            {
                // The teleport is destroyed separately, because it no longer sits under fireExit.
                foreach (var go in new[] { environment, fireExit, tree, teleport.gameObject }) Object.DestroyImmediate(go);
            }
            round.Land(round.Ship.levels[1]);
            // Landing again with no tree left brings the count back to 0, so the count is rebuilt
            // on each landing and does not grow across landings.
            Assert.Equal(0, PatchField<int>("ornament"));
        }

        private static List<GrabbableObject> Spawned(string name) => Object.FindObjectsOfType<GrabbableObject>().Where(g => g.name == name + "(Clone)").ToList();

        /// <summary>
        /// Each row is hosting, loot chance in percent, ornaments, then the expected hive and gift
        /// drops. As host with a 100% chance and 13 ornaments there are 3 hives and 1 gift. A 0%
        /// chance gives nothing, and so does a client.
        /// </summary>
        [Theory]
        [InlineData(true, 100, 13, 3, 1)]
        [InlineData(true, 0, 0, 0, 0)]
        [InlineData(false, 100, 13, 0, 0)]
        public void EachHourTreesDropHivesAndTheDecoratedTreeGivesGifts(bool hosting, int treeChance, int ornaments, int hives, int gifts)
        {
            var round = GameFixture.Round;
            var trees = new[] { Place("Large Tree"), Place("Decorated Xmas Tree") };
            for (int i = 0; i < ornaments; i++) new GameObject("Ornament").transform.SetParent(trees[1].transform.Find("TreeXMAS0"));
            round.Land(round.Ship.levels[1]);
            LorrolorUtilFurnitureConfig.treeLootChance.Value = treeChance;
            round.Session.isHostingGame = hosting;
            try
            {
                // The hour change runs the drop logic directly.
                round.Clock.OnHourChanged();
                var hiveDrops = Spawned("Hive");
                var giftDrops = Spawned("Gift");
                Assert.Equal(hives, hiveDrops.Count);
                Assert.Equal(gifts, giftDrops.Count);
                // Hive values fall in 10 to 39, and each hive is spawned on the network. Gift
                // values fall in 10 to 29, and each gift lands within 3 units of the tree's
                // TreeXMAS0Spawn point.
                Assert.All(hiveDrops, h => Assert.True(h.scrapValue >= 10 && h.scrapValue < 40 && h.NetworkObject.IsSpawned));
                Assert.All(giftDrops, g => Assert.True(g.scrapValue >= 10 && g.scrapValue < 30 && Vector3.Distance(g.transform.position, trees[1].transform.Find("TreeXMAS0Spawn").position) < 3f));
            }
            finally
            {
                round.Session.isHostingGame = true;
                // Hosting is set back, and the chance goes back to 2, the default the config test
                // reads.
                LorrolorUtilFurnitureConfig.treeLootChance.Value = 2;
                foreach (var go in trees.Concat(Spawned("Hive").Concat(Spawned("Gift")).Select(g => g.gameObject))) Object.DestroyImmediate(go);
                // A last landing with the trees gone resets the ornament count for later tests.
                round.Land(round.Ship.levels[1]);
            }
        }

        [Fact]
        public void ParentItemMovesEveryChildButTheExcludedOnes()
        {
            GameFixture.Load();
            var oldParent = new GameObject("Old").transform;
            var newParent = new GameObject("New").transform;
            var children = Enumerable.Range(0, 5).Select(i => new GameObject("Item" + i)).ToList();
            // Item2, on layer 26, and the child renamed ObjectPlacements must stay under the old
            // parent.
            children[2].layer = 26;
            children[3].name = "ObjectPlacements";
            foreach (var c in children) c.transform.SetParent(oldParent);
            var parenting = new GameObject("Workshop").AddComponent<ParentItems>();
            (parenting.oldParent, parenting.newParent) = (oldParent, newParent);

            parenting.ParentItem();

            // The moved children keep their original order under the new parent.
            Assert.Equal(new[] { "Item0", "Item1", "Item4" }, newParent.Cast<Transform>().Select(t => t.name));
            Assert.Equal(new[] { "Item2", "ObjectPlacements" }, oldParent.Cast<Transform>().Select(t => t.name));
            foreach (var go in new[] { oldParent.gameObject, newParent.gameObject, parenting.gameObject }) Object.DestroyImmediate(go);
        }
    }
}
