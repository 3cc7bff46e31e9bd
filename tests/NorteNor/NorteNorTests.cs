/*
 * Tests a farming and cooking mod end to end. They check that its settings file holds 12 entries
 * and that its nine store unlockables and fifteen items are registered with the store, the ship
 * and the network. Plots are placed through Place, which spawns an unlockable's network prefab,
 * and then hour changes, grinding and cooking are driven by hand. Results are found by clone name
 * through Spawned and compared for count, scrap value and position. Each test removes what it
 * spawned with Clear and resets any config it changed.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameNetcodeStuff;
using LethalLib.Modules;
using NorteNor;
using Unity.Netcode;
using UnityEngine;
using Xunit;

namespace Tests.NorteNorPart
{
    public class NorteNorTests
    {
        [Fact]
        public void ConfigAndRegistrationOfStoreAndFood()
        {
            var round = GameFixture.Round;
            string path = GameFixture.ConfigPath("LorrolorDorritro.FarmAndCook");
            // Counts uncommented key = value lines only.
            Assert.Equal(12, File.ReadAllLines(path).Count(l => l.Contains(" = ") && !l.StartsWith("#")));
            Assert.Contains("Wheat = 20", File.ReadAllText(path));

            // Expected ship-upgrade prices, in the order of the mod's unlockables list.
            var prices = new[] { 120, 100, 100, 100, 100, 100, 100, 120, 200 };
            foreach (var u in Plugin.unlockList.unlockables)
            {
                // First throws if an unlockable was never registered.
                var registered = Unlockables.registeredUnlockables.First(r => r.unlockable == u);
                Assert.Equal(StoreType.ShipUpgrade, registered.storeType);
                Assert.Equal(prices[Plugin.unlockList.unlockables.IndexOf(u)], registered.buyNode1.itemCost);
                Assert.Contains(u, round.Ship.unlockablesList.unlockables);
                Assert.True(NetworkManager.Singleton.NetworkConfig.Prefabs.Contains(u.prefabObject));
            }
            Assert.Equal(15, Plugin.itemList.itemsList.Count);
            foreach (var item in Plugin.itemList.itemsList)
            {
                Assert.Contains(item, round.Ship.allItemsList.itemsList);
                Assert.True(NetworkManager.Singleton.NetworkConfig.Prefabs.Contains(item.spawnPrefab));
            }
        }

        private static GameObject Place(string unlockableName, Vector3 at)
        {
            // Single requires exactly one unlockable with that name. The copy is spawned on the
            // network, as the game would spawn it.
            var go = Object.Instantiate(Plugin.unlockList.unlockables.Single(u => u.unlockableName == unlockableName).prefabObject, at, Quaternion.identity);
            go.GetComponent<NetworkObject>().Spawn();
            return go;
        }

        /// <summary>
        /// Instantiated copies carry Unity's (Clone) suffix, so e.g. Carrot0 finds objects named
        /// Carrot0(Clone).
        /// </summary>
        private static List<GrabbableObject> Spawned(string name) => Object.FindObjectsOfType<GrabbableObject>().Where(g => g.name == name + "(Clone)").ToList();

        /// <summary>
        /// The objects are copied to a list before any is destroyed.
        /// </summary>
        private static void Clear(IEnumerable<GameObject> objects) => objects.ToList().ForEach(Object.DestroyImmediate);

        [Theory]
        [InlineData(true, 100, 100, 0, 1, 1, 0)]
        [InlineData(true, 0, 0, 100, 0, 0, 1)]
        [InlineData(false, 100, 100, 100, 0, 0, 0)]
        public void EachHourCropsGrowOnTheirPlots(bool hosting, int carrot, int potato, int wheat, int carrots, int potatoes, int wheats)
        {
            var round = GameFixture.Round;
            var plots = new[] { Place("Carrot Plot", new Vector3(200f, 0f, 0f)), Place("Potato Plot", new Vector3(210f, 0f, 0f)), Place("Wheat Plot", new Vector3(220f, 0f, 0f)) };
            // Growth chances of 100 and 0 make the outcome certain: 100 gives one crop per plot,
            // and 0 gives none.
            LorrolorCookedConfig.carrotGrow.Value = carrot;
            LorrolorCookedConfig.potatoGrow.Value = potato;
            LorrolorCookedConfig.wheatGrow.Value = wheat;
            // When not hosting, no crop grows even at 100, as the third data row expects.
            round.Session.isHostingGame = hosting;
            try
            {
                round.Clock.OnHourChanged();
                // Highest scrap value allowed for each crop: 29 for carrots, 24 for potatoes and
                // 19 for wheat.
                foreach (var (name, count, plot, max) in new[] { ("Carrot0", carrots, plots[0], 29), ("Potato0", potatoes, plots[1], 24), ("Wheat0", wheats, plots[2], 19) })
                {
                    var crops = Spawned(name);
                    Assert.Equal(count, crops.Count);
                    Assert.All(crops, c => Assert.True(c.scrapValue >= 5 && c.scrapValue <= max && c.NetworkObject.IsSpawned));
                    // Crops appear within 0.5 units of the plot's first child.
                    Assert.All(crops, c => Assert.InRange(Vector3.Distance(c.transform.position, plot.transform.GetChild(0).position), 0f, 0.5f));
                }
            }
            finally
            {
                round.Session.isHostingGame = true;
                // Hosting and every Growth Chance entry are reset, so later tests see the
                // defaults.
                foreach (var entry in Plugin.instance.Config.Values.Where(e => e.Definition.Section == "Growth Chance")) entry.BoxedValue = entry.DefaultValue;
                Clear(plots.Concat(new[] { "Carrot0", "Potato0", "Wheat0" }.SelectMany(Spawned).Select(c => c.gameObject)));
            }
        }

        private static GrabbableObject Ingredient(string name, int value, Transform parent = null)
        {
            // A bare network-backed grabbable with a set value. Callers name it like a clone,
            // since the mod is tested by ingredient names.
            var item = new GameObject(name, typeof(NetworkObject)).AddComponent<GrabbableObject>();
            item.SetScrapValue(value);
            item.transform.SetParent(parent, false);
            return item;
        }

        [Theory]
        [InlineData("Wheat0(Clone)", "Flour0")]
        [InlineData("ManticoilBody(Clone)", "Meat0")]
        [InlineData("Carrot0(Clone)", null)]
        public void TheGrinderTurnsCarcassesAndWheatIntoTheirProducts(string held, string product)
        {
            var player = GameFixture.Round.Players[0];
            var grinder = Place("Meat Grinder", new Vector3(300f, 0f, 0f));
            var item = Ingredient(held, 20);
            // The ingredient is put in the player's hands before the grinder is used.
            player.BeginGrabObject(item);
            try
            {
                grinder.GetComponent<InteractTrigger>().Interact(player.transform);
                FrameClock.Step();
                var made = Spawned("Meat0").Concat(Spawned("Flour0")).ToList();
                Assert.Equal(product == null ? 0 : 1, made.Count);
                // Unity's bool conversion is false for a destroyed object, so the ingredient is
                // consumed only when a product is made.
                Assert.Equal(product == null, (bool)item);
                Assert.Equal(product == null ? item : null, player.currentlyHeldObjectServer);
                // The product name must match, and its value must lie from 20 to 49, the input
                // being 20.
                Assert.All(made, m => Assert.True(m.name == product + "(Clone)" && m.scrapValue >= 20 && m.scrapValue < 50 && m.NetworkObject.IsSpawned));
                Assert.All(made, m => Assert.Equal(grinder.transform.Find("Output").position, m.transform.position));
            }
            finally
            {
                player.DiscardHeldObject();
                Clear(new[] { grinder, item.gameObject }.Concat(Spawned("Meat0").Concat(Spawned("Flour0")).Select(g => g.gameObject)));
            }
        }

        [Theory]
        [InlineData("Crockpot", "Meat0,MeatCube,Carrot0,Potato0", "MeatStew0", 1, 90, 99)]
        [InlineData("Crockpot", "Carrot0,Potato0,Tomato", "Stew0", 1, 70, 74)]
        [InlineData("Crockpot", "Meat0,Meat1,Carrot0", null, 0, 0, 0)]
        [InlineData("Mini Oven", "Meat0,Carrot0,Flour0", "Pie0", 1, 70, 74)]
        [InlineData("Oven", "Meat0,Carrot0,Potato0", "Roast0", 1, 70, 74)]
        [InlineData("Oven", "Flour0,LoafBread0,Flour0", "LoafBread0", 1, 70, 74)]
        [InlineData("Mini Grill", "Meat0,Carrot0,LoafBread0", "Sandwich0", 2, 35, 37)]
        [InlineData("Mini Grill", "PackagedSurvivalMealPrefab,Flour0,Carrot0,Meat0", "Burger0", 1, 90, 99)]
        [InlineData("Mini Grill", "LoafBread0,CheeseWedgePrefab", "GrilledCheese0", 1, 50, 50)]
        [InlineData("Crockpot", "CrawlerSample", "Meat1", 1, 25, 25)]
        public void CookingByIngredientNamesGivesTheDish(string appliance, string ingredients, string dish, int count, int min, int max)
        {
            var player = GameFixture.Round.Players[0];
            var cooker = Place(appliance, new Vector3(400f, 0f, 0f));
            var manager = cooker.GetComponent<ItemManager>();
            var names = ingredients.Split(',');
            foreach (var name in names)
            {
                // Each ingredient is grabbed and then put into the appliance's Pot.
                player.BeginGrabObject(Ingredient(name + "(Clone)", 20));
                cooker.transform.Find("Pot").GetComponent<InteractTrigger>().Interact(player.transform);
            }
            try
            {
                cooker.GetComponent<InteractTrigger>().Interact(player.transform);
                FrameClock.Step();
                // LoafBread0 is both ingredient and dish in one row, so only unparented copies
                // count as dishes. A null dish becomes -, which matches no object.
                var dishes = Spawned(dish ?? "-").Where(d => d.transform.parent == null).ToList();
                Assert.Equal(count, dishes.Count);
                Assert.All(dishes, d => Assert.InRange(d.scrapValue, min, max));
                Assert.All(dishes, d => Assert.Equal(manager.newParent.position, d.transform.position));
                // With no dish, every ingredient stays under oldParent; with a dish, none does.
                Assert.Equal(dish == null ? names.Length : 0, manager.oldParent.childCount);
            }
            finally
            {
                Clear(new[] { cooker }.Concat(Spawned(dish ?? "-").Select(d => d.gameObject)));
            }
        }

        [Fact]
        public void TheGazpachoExplodesAfterTwoSeconds()
        {
            _ = GameFixture.Round;
            var cooker = Place("Crockpot", new Vector3(600f, 0f, 0f));
            var manager = cooker.GetComponent<ItemManager>();
            // The gazpacho is placed directly in the pot, without being carried.
            Ingredient("Gazpacho(Clone)", 40, manager.oldParent);
            var near = new GameObject("Near").AddComponent<PlayerControllerB>();
            var hurt = new GameObject("Hurt").AddComponent<PlayerControllerB>();
            near.transform.position = manager.oldParent.position;
            // The player named Near stands at the pot; the player named Hurt stands 3 units away.
            hurt.transform.position = manager.oldParent.position + new Vector3(3f, 0f, 0f);
            try
            {
                cooker.GetComponent<InteractTrigger>().Interact(near.transform);
                // Nothing happens by 1.8 seconds. By 2.2 seconds Near is dead and Hurt is down
                // from 100 to 50 health.
                FrameClock.Run(1.8f);
                Assert.Equal(100, hurt.health);
                Assert.False(near.isPlayerDead);
                FrameClock.Run(0.4f);
                Assert.True(near.isPlayerDead);
                Assert.Equal(50, hurt.health);
                Assert.Equal(1, manager.oldParent.childCount);
            }
            finally
            {
                Clear(new[] { cooker, near.gameObject, hurt.gameObject });
            }
        }
    }
}
