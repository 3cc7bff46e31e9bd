/*
 * Tests the Surfaced items: a plush that spawns a seamine, Bertha or an urchin by a seeded draw, a
 * squishable plush, a pickle stick that draws the shark, and the material swap on an extended
 * grabbable. Plush picks a map seed through SeedDrawing so the plush's draws are known in advance,
 * then spawns the plush and hands it to a ready player. The plush tests rely on its static spawned
 * list and on a cooldown of about 10 s between uses.
 */
using System.Linq;
using SolidLib.Registry;
using Surfaced;
using Unity.Netcode;
using UnityEngine;
using Xunit;
using static Tests.SurfacedPart.SurfacedScene;

namespace Tests.SurfacedPart
{
    public class SurfacedItemTests
    {
        /// <summary>A map seed whose plush draws its prefabs at these indices for its first uses.</summary>
        private static int SeedDrawing(params int[] indices) =>
            Enumerable.Range(0, 1000).First(seed =>
            {
                // Replays the sequence the test expects: a generator seeded with map seed + 23,
                // where each use draws an index from 0 to 2 and then a discarded value from 0 to
                // 1. The first seed below 1000 whose draws match is returned, and First throws if
                // none does. For draws 0 and 2, the first and third calls must return 0 and 2.
                var r = new System.Random(seed + 23);
                return indices.All(i => { int drawn = r.Next(0, 3); r.Next(0, 2); return drawn == i; });
            });

        private static RalvaviaPlush Plush(Vector3 at, params int[] draws)
        {
            var player = Ready(at);
            Round.Ship.randomMapSeed = SeedDrawing(draws);
            var plush = Item<RalvaviaPlush>("Ralvavia", at);
            Hold(player, plush);
            return plush;
        }

        [Fact]
        public void RalvaviaSpawnsAreDespawnedWhenTheRoundUnloads()
        {
            var plush = Plush(new Vector3(6000f, 0f, 0f), 0, 2);
            // The spawned list is static and shared across plushes and tests, so it is cleared
            // before counting.
            RalvaviaPlush.spawnedPrefabs.Clear();
            foreach (var expected in new[] { "Seamine(Clone)", "Bertha(Clone)" })
            {
                // Each use waits out the cooldown. Draws 0 then 2 give a seamine then Bertha, and
                // unloading the round must despawn it and empty the list, with the object gone a
                // frame later.
                FrameClock.Run(10.1f, 0.5f);
                plush.ItemActivate(true);
                var spawned = Assert.Single(RalvaviaPlush.spawnedPrefabs);
                Assert.Equal(expected, spawned.gameObject.name);
                Assert.True(spawned.IsSpawned);
                Round.Rounds.UnloadSceneObjectsEarly();
                Assert.False(spawned.IsSpawned);
                Assert.Empty(RalvaviaPlush.spawnedPrefabs);
                FrameClock.Step();
                Assert.True(spawned == null);
            }
        }

        [Fact]
        public void RalvaviaSpawnsOnlyLandedAndOffCooldown()
        {
            var plush = Plush(new Vector3(6500f, 0f, 0f), 1, 1);
            UrchinAI[] Near() => Object.FindObjectsOfType<UrchinAI>().Where(u => Vector3.Distance(u.transform.position, plush.transform.position) < 5f).ToArray();
            // The first use starts the cooldown. After it runs out, a use in the ship phase spawns
            // nothing and plays no sound. Landed, one urchin and one sound follow, and an
            // immediate second use adds no urchin.
            plush.ItemActivate(true);
            FrameClock.Run(10.1f, 0.5f);
            Round.Ship.inShipPhase = true;
            plush.ItemActivate(true);
            Assert.Empty(Near());
            Assert.Empty(plush.AudioSource.played);

            Round.Ship.inShipPhase = false;
            plush.ItemActivate(true);
            FrameClock.Step();
            Assert.Single(Near());
            Assert.Single(plush.AudioSource.played);
            plush.ItemActivate(true);
            FrameClock.Step();
            Assert.Single(Near());
        }

        [Fact]
        public void SquishablePlaysItsSoundAndSquishes()
        {
            Ready(new Vector3(7000f, 0f, 0f));
            var squish = Item<SquishableItem>("Blahuce", new Vector3(7000f, 0f, 0f));
            var source = squish.GetComponent<AudioSource>();
            // A second press right after the first plays no second sound. The blend shape is at
            // 100 after 0.2 s and back to 0 by 0.5 s, after which a press plays again.
            squish.ItemActivate(true);
            squish.ItemActivate(true);
            Assert.Equal(1, Count(source, "Squeeze"));
            FrameClock.Run(0.2f);
            Assert.Equal(100f, squish.skinnedMeshRenderer.GetBlendShapeWeight(0));
            FrameClock.Run(0.3f);
            Assert.Equal(0f, squish.skinnedMeshRenderer.GetBlendShapeWeight(0));
            squish.ItemActivate(true);
            Assert.Equal(2, Count(source, "Squeeze"));
        }

        [Theory]
        [InlineData(10f, true)]
        [InlineData(20f, false)]
        public void PickleOnAStickDrawsTheShark(float distance, bool drawn)
        {
            var player = Ready(new Vector3(8000f + distance * 100f, 0f, 0f));
            var pickle = Item<PickleOnStickItem>("Pickle Stick", player.transform.position);
            Hold(player, pickle);
            var bruce = Spawn<BruceAI>("Bruce", player.transform.position + new Vector3(0f, 0f, distance));
            FrameClock.Run(0.3f);
            Assert.Equal(0, bruce.currentBehaviourStateIndex);
            // At 10 units the shark, still in state 0, heads to one unit below the pickle. At 20
            // units it does not.
            Assert.Equal(drawn, bruce.destination == pickle.pickleTransform.position + Vector3.down);
        }

        [Fact]
        public void GrabbableExtendedSwapsInTheGameMaterialOrWarns()
        {
            Ready(new Vector3(9000f, 0f, 0f));
            var plain = Item<GrabbableObject>("Bell Crab Scrap", new Vector3(9000f, 0f, 0f));
            // With no matching material loaded, a warning is logged and slot 1 keeps the gift box
            // material. A bundle holding Material.003 makes slot 1 take it while slot 0 stays as
            // it was. Unloading the bundle with its assets in finally brings the missing case back
            // for later spawns.
            Assert.True(GameFixture.Log.Has("Material 'Material.003' not found."));
            Assert.Equal("GiftBoxMat", plain.mainObjectRenderer.materials[1].name);

            var resources = AssetBundle.LoadFromMemory(System.Text.Encoding.UTF8.GetBytes("{\"assets\":[{\"name\":\"Assets/Material.003.mat\",\"type\":\"Material\"}]}"));
            try
            {
                var swapped = Item<GrabbableObject>("Bell Crab Scrap", new Vector3(9000f, 0f, 0f));
                Assert.Equal("Material.003", swapped.mainObjectRenderer.materials[1].name);
                Assert.Equal("GiftBoxRibbonMat", swapped.mainObjectRenderer.materials[0].name);
            }
            finally { resources.Unload(true); }
        }
    }
}
