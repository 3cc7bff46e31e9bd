/*
 * Checks that the Surfaced plugin writes its config, registers its enemies, map objects and items
 * into the level, shop and terminal, and patches player behaviour. The patched behaviours cover
 * discarding while holding a bell crab, weed killer growing urchins, horse launches and fall
 * damage. Behaviour tests ready the local player at their own x coordinate through the scene
 * helpers. The horse test clears the launch list at the end so the player is not launched again in
 * later tests.
 */
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using LethalLib.Modules;
using SolidLib.Registry;
using Surfaced;
using Surfaced.Configuration;
using Unity.Netcode;
using UnityEngine;
using Xunit;
using static Tests.SurfacedPart.SurfacedScene;

namespace Tests.SurfacedPart
{
    public class SurfacedTests
    {
        [Fact]
        public void ConfigHasItsEntriesWithDefaultsAndDropsOrphans()
        {
            // Load writes the config file that the next line reads.
            GameFixture.Load();
            var lines = File.ReadAllLines(GameFixture.ConfigPath("Surfaced"));
            // Counts setting lines, meaning lines with " = " that aren't comments: there must be
            // 51.
            Assert.Equal(51, lines.Count(l => l.Contains(" = ") && !l.StartsWith("#")));
            Assert.Contains("Bell Crab Scrap Maximum Value = 112", lines);
            Assert.Contains("## The maximum value a Bell Crab Scrap can be worth.", lines);
            Assert.Equal("All:70", Plugin.BoundConfig.BruceSpawnWeight.Value);
            Assert.Equal(0.025f, Plugin.BoundConfig.UrchinGrowthRate.Value, 4);
            Assert.False(Plugin.BoundConfig.ScaryMode.Value);

            string path = Path.Combine(GameFixture.GameDir, "surfaced-orphans.cfg");
            // A file with a section the plugin doesn't use and one entry it does use.
            File.WriteAllText(path, "[Old]\nGone = 1\n\n[Bruce]\nBruce Max Spawn = 3\n");
            // Binding the config reads the known value 3 and saves the file without the unknown
            // "Gone" entry.
            var config = new PluginConfig(new ConfigFile(path, false));
            Assert.Equal(3, config.BruceMaxSpawn.Value);
            var saved = File.ReadAllText(path);
            Assert.DoesNotContain("Gone", saved);
            Assert.Contains("Bruce Max Spawn = 3", saved);
        }

        [Fact]
        public void RegistersEnemiesMapObjectsAndItems()
        {
            var level = Round.Ship.levels[1];
            Assert.True(GameFixture.Log.Has("Surfaced Enemies is loaded!!"));
            (string name, int weight, int max, float power)[] expected =
                { ("Bruce", 70, 1, 3f), ("Mantis Shrimp", 70, 8, 0.5f), ("Urchin", 90, 4, 0f), ("Horseshoe Crab", 60, 7, 0.1f), ("Bell Crab", 50, 5, 0.5f), ("Clownhorn Fish", 50, 1, 1f) };
            // Each enemy must match its expected weight, its spawn on every level type, its max
            // count and its power level. It must have a terminal node listed in the terminal, and
            // appear in level 1's inside or outside list with that weight.
            foreach (var (name, weight, max, power) in expected)
            {
                var e = Enemies.spawnableEnemies.Single(x => x.enemy.enemyName == name);
                Assert.Equal((weight, Levels.LevelTypes.All, max, power), (e.rarity, e.spawnLevels, e.enemy.MaxCount, e.enemy.PowerLevel));
                Assert.NotNull(e.terminalNode);
                Assert.Contains(level.Enemies.Concat(level.OutsideEnemies), x => x.enemyType == e.enemy && x.rarity == weight);
                Assert.Contains(e.terminalNode, Round.Terminal.enemyFiles);
            }
            // No enemy named Scary is registered.
            Assert.DoesNotContain(Enemies.spawnableEnemies, x => x.enemy.enemyName == "Scary");

            // The spawn count curves are evaluated at 1: 10 seamines and 3 Berthas.
            Assert.Equal(10f, level.spawnableMapObjects.Single(m => m.prefabToSpawn.name == "Seamine").numberToSpawn.Evaluate(1f));
            Assert.Equal(3f, level.spawnableMapObjects.Single(m => m.prefabToSpawn.name == "Bertha").numberToSpawn.Evaluate(1f));

            Assert.Equal(400, Items.shopItems.Single(s => s.item.itemName == "Pickle on a Stick").price);
            Assert.Contains(Round.Terminal.buyableItemsList, i => i.itemName == "Pickle on a Stick");
            Assert.Contains(level.spawnableScrap, s => s.spawnableItem.itemName == "Blahuce" && s.rarity == 10);
            // Ralvavia and the Bell Crab item don't spawn as level scrap.
            Assert.DoesNotContain(level.spawnableScrap, s => s.spawnableItem.itemName == "Ralvavia" || s.spawnableItem.itemName == "Bell Crab");
            var crab = Registries.ItemRegistry["Bell Crab Scrap"];
            Assert.Equal((80, 112), (crab.minValue, crab.maxValue));
            Assert.Contains(crab, Round.Ship.allItemsList.itemsList);
        }

        [Fact]
        public void DiscardWhileHoldingABellCrabKeepsTheHeldItem()
        {
            var player = Ready(new Vector3(300f, 0f, 0f));
            var crab = Spawn<BellCrabAI>("BellCrab", player.transform.position + Vector3.forward);
            var item = Item<GrabbableObject>("Blahuce", player.transform.position);
            Hold(player, item);
            // Sets the crab-holding state directly, without the grab interaction.
            player.inAnimationWithEnemy = crab;
            crab.isAttached = true;
            crab.playerHoldingCrab = player;

            // While the player is in an animation with the crab, discarding keeps the held item.
            player.Discard_performed();
            Assert.Same(item, player.currentlyHeldObjectServer);

            player.inAnimationWithEnemy = null;
            // Once that link is cleared, the same discard drops the item.
            player.Discard_performed();
            Assert.Null(player.currentlyHeldObjectServer);
            Assert.False(item.isHeld);
        }

        [Fact]
        public void WeedKillerGrowsAnUrchin()
        {
            var player = Ready(new Vector3(400f, 0f, 0f));
            // The urchin is placed 2.5 units ahead of the camera, where the spray is aimed.
            var urchin = Spawn<UrchinAI>("Urchin", player.gameplayCamera.position + new Vector3(0f, 0f, 2.5f));
            var spray = new GameObject("WeedKiller", typeof(NetworkObject)).AddComponent<SprayPaintItem>();
            spray.isWeedKillerSprayBottle = true;
            spray.playerHeldBy = player;
            float before = urchin.transform.localScale.x;
            FrameClock.Run(0.2f);
            // Without spraying, growth over 0.2 s stays under 0.05.
            Assert.True(urchin.transform.localScale.x - before < 0.05f);

            spray.isSpraying = true;
            FrameClock.Run(0.3f);
            // After 0.3 s of spraying, scale grows by 1.4 to 1.6, about 5 per second, and the tank
            // is drained below full.
            Assert.InRange(urchin.transform.localScale.x - before, 1.4f, 1.6f);
            Assert.True(spray.sprayCanTank < 1f);
            // Clear removes only objects with the plugin's scripts, seamines or Berthas, so this
            // bottle is destroyed here.
            Object.Destroy(spray.gameObject);
        }

        [Theory]
        [InlineData(0, 100, "Horse launched with low power")]
        [InlineData(1, 90, "Horse launched with medium power")]
        [InlineData(2, 80, "Horse launched with high power")]
        public void LaunchedPlayerLandsWithDamageByLaunchPower(int power, int health, string line)
        {
            // Power indexes 0, 1 and 2 place the player at x = 500, 600 and 700.
            var player = Ready(new Vector3(500f + power * 100f, 0f, 0f));
            var horse = Spawn<HorseAI>("Horse", player.transform.position + new Vector3(0f, 0f, 1.5f));
            horse.launchForceIndex = power;
            horse.OnCollideWithPlayer(player.thisController);
            Assert.True(horse.isLaunching);
            FrameClock.Run(0.2f);
            Assert.True(player.externalForces.y > 0f);

            // Landing with a fall value of -50 costs 10 health per power index: 100, 90 and 80.
            player.fallValueUncapped = -50f;
            player.PlayerHitGroundEffects();
            Assert.Equal(health, player.health);
            Assert.False(horse.isLaunching);
            Assert.True(GameFixture.Log.Has(line));
            // A second landing takes no more health.
            player.PlayerHitGroundEffects();
            Assert.Equal(health, player.health);
            // Empties the launch list, since a horse still touching the player would launch it
            // again each frame. Leftover external force is reset as well.
            Clear();
            player.externalForces = Vector3.zero;
        }

        [Fact]
        public void FallWithoutLaunchStillHurts()
        {
            var player = Ready(new Vector3(900f, 0f, 0f));
            // A fall with no launch still costs damage: from 100 down to 50 at a fall value of
            // -42.
            player.fallValueUncapped = -42f;
            player.PlayerHitGroundEffects();
            Assert.Equal(50, player.health);
        }
    }
}
