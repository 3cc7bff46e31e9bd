/*
 * Checks a plugin's loading and its cruiser additions against the shared game fixture. The loader
 * must register the plugin under its harmony id. A delivered cruiser's lever must forward its
 * interaction to the ship's magnet lever, and its switch must toggle the headlights. Spawned parts
 * are found by PartOf, which matches interact triggers by their parent object's name. The other
 * tests pin the Shion generator, the table and string helpers, and the ItemTypeSeed component.
 */
using System;
using System.Linq;
using BepInEx.Bootstrap;
using GameNetcodeStuff;
using pelnoren;
using UnityEngine;
using Xunit;

namespace Tests.Pelnoren
{
    public class PelnorenTests
    {
        [Fact]
        public void PluginLoadsThroughTheLoader()
        {
            // Load must run before the loader's registry is read; the registry key and the harmony
            // id are expected to be the same string.
            GameFixture.Load();
            Assert.IsType<Plugin>(Chainloader.PluginInfos["pelnoren.cruiser_additions"].Instance);
            Assert.Equal("pelnoren.cruiser_additions", Plugin.harmony.Id);
            Assert.True(GameFixture.Log.Has("cruiser_additions loaded"));
        }

        /// <summary>
        /// Single throws unless exactly one trigger's parent is named name plus "(Clone)", the
        /// suffix Unity gives instantiated copies, so the cruiser must hold one spawned copy of the
        /// part.
        /// </summary>
        private static InteractTrigger PartOf(VehicleController cruiser, string name) =>
            cruiser.GetComponentsInChildren<InteractTrigger>().Single(t => t.transform.parent.gameObject.name == name + "(Clone)");

        [Fact]
        public void CruiserLeverPullsTheShipsMagnetLever()
        {
            var round = GameFixture.Round;
            var cruiser = round.DeliverCruiser();
            Assert.NotNull(cruiser.GetComponentInChildren<cruiser_magnet_lever_component>());
            PlayerControllerB pulledBy = null;
            // The listener records the player the forwarded interaction carries, so the test can
            // check that the cruiser lever passes its own caller through.
            round.Ship.magnetLever.GetComponent<InteractTrigger>().onInteract.AddListener(p => pulledBy = p);
            bool wasOn = round.Ship.magnetOn;

            // Players[1] is used rather than Players[0], so a forwarded caller can be told apart
            // from a default first player.
            PartOf(cruiser, "cruiser_magnet_lever").onInteract.Invoke(round.Players[1]);

            Assert.Same(round.Players[1], pulledBy);
            // Comparing against wasOn rather than a fixed value keeps the test valid whichever
            // state the magnet starts in.
            Assert.NotEqual(wasOn, round.Ship.magnetOn);
            // The spawned cruiser is destroyed at once, so later tests on the same round find only
            // their own cruiser's parts.
            UnityEngine.Object.DestroyImmediate(cruiser.gameObject);
        }

        [Fact]
        public void LeverThatIsNotASpawnedCopyStaysUnhooked()
        {
            var round = GameFixture.Round;
            // Built by hand, this lever has no "(Clone)" suffix, and invoking its trigger must
            // leave the magnet as it was.
            var lever = new GameObject("cruiser_magnet_lever");
            var trigger = new GameObject("trigger", typeof(InteractTrigger));
            trigger.transform.SetParent(lever.transform, false);
            lever.AddComponent<cruiser_magnet_lever_component>();
            bool wasOn = round.Ship.magnetOn;

            trigger.GetComponent<InteractTrigger>().onInteract.Invoke(round.Players[0]);

            Assert.Equal(wasOn, round.Ship.magnetOn);
            UnityEngine.Object.DestroyImmediate(lever);
        }

        [Fact]
        public void LightSwitchTogglesTheCruisersLights()
        {
            var round = GameFixture.Round;
            var cruiser = round.DeliverCruiser();
            var lightSwitch = PartOf(cruiser, "cruiser_light_switch");
            Assert.NotNull(cruiser.GetComponentInChildren<cruiser_light_switch_component>());

            // The first interaction turns the lights on and the second turns them off, and each
            // time the flag and the container's active state must agree.
            lightSwitch.onInteract.Invoke(round.Players[0]);
            Assert.True(cruiser.headlightsOn);
            Assert.True(cruiser.headlightsContainer.activeSelf);
            lightSwitch.onInteract.Invoke(round.Players[0]);
            Assert.False(cruiser.headlightsOn);
            Assert.False(cruiser.headlightsContainer.activeSelf);
            UnityEngine.Object.DestroyImmediate(cruiser.gameObject);
        }

        [Fact]
        public void ShionIsSeededXoshiro256StarStar()
        {
            var a = new Shion(42);
            // The three fixed outputs for seed 42 pin the sequence. Two generators seeded with 7
            // must then stay in step over 1000 mixed calls. next32mm must stay within -5 to 5
            // inclusive, and next01 within 0 to 1.
            Assert.Equal(new[] { 6667968346354703667UL, 16249806489848801414UL, 11489548399102462488UL }, new[] { a.next64(), a.next64(), a.next64() });
            var b = new Shion(7);
            var c = new Shion(7);
            for (int i = 0; i < 1000; i++)
            {
                int n = b.next32mm(-5, 5);
                Assert.Equal(n, c.next32mm(-5, 5));
                Assert.InRange(n, -5, 5);
                double d = b.next01();
                Assert.Equal(d, c.next01());
                Assert.InRange(d, 0.0, 1.0);
            }
            // Two unseeded generators must give different first outputs.
            Assert.NotEqual(new Shion().next64(), new Shion().next64());
        }

        [Fact]
        public void TableAndStringHelpers()
        {
            var t = new table<string, int>();
            // Reading a missing key gives the value type's default, here 0, without inserting it,
            // so t.t stays empty.
            Assert.Equal(0, t["missing"]);
            Assert.Empty(t.t);
            t["k"] = 1;
            // Writing the same key twice overwrites it, leaving one entry holding 2.
            t["k"] = 2;
            Assert.Equal(2, t["k"]);
            Assert.Single(t.t);

            // split keeps empty pieces, including the trailing one, so "a,,b," gives four parts.
            Assert.Equal(new[] { "a", "", "b", "" }, "a,,b,".split(","));
            Assert.Equal(1, new[] { "x", "y" }.indexof("y"));
            Assert.Equal(-1, new[] { "x", "y" }.indexof("z"));
        }

        [Fact]
        public void ItemTypeSeedCarriesSeedAndHarmonyId()
        {
            GameFixture.Load();
            var go = new GameObject("Item");
            var tag = go.AddComponent<ItemTypeSeed>();
            // guid is expected to equal the harmony id, so the plugin must be loaded first.
            tag.seed = "1234";
            Assert.Equal("1234", tag.seed);
            Assert.Equal(Plugin.harmony.Id, tag.guid);
            UnityEngine.Object.DestroyImmediate(go);
        }
    }
}
