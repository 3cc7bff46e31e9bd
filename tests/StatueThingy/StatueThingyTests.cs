/*
 * Tests that the statue plugin loads and that a statue picks one pose trigger from the ship's map
 * seed. PlaceStatue builds a networked object with an Animator and the sync component. It writes
 * the private trigger list into the component, and the animator field too unless asked not to,
 * through reflection. The pose tests expect the fired trigger to be triggers[new
 * System.Random(seed).Next(0, count)] for the seed in place when that statue starts. They also
 * expect nothing to fire until the animator field is set.
 */
using System.Linq;
using BepInEx.Bootstrap;
using StatueThingy;
using Unity.Netcode;
using UnityEngine;
using Xunit;

namespace Tests.StatueThingyPart
{
    public class StatueThingyTests
    {
        [Fact]
        public void PluginLoadsThroughTheLoader()
        {
            GameFixture.Load();
            // ToString(3) compares major.minor.build only.
            Assert.Equal("1.0.0", Chainloader.PluginInfos["ZaldaNix.StatueThingy"].Metadata.Version.ToString(3));
            Assert.True(GameFixture.Log.Has("ZaldaNix.StatueThingy v1.0.0 has loaded!"));
        }

        private static (StatueThingySync sync, Animator animator) PlaceStatue(string[] triggers, bool withAnimator = true)
        {
            var go = new GameObject("Statue", typeof(NetworkObject));
            var animator = go.AddComponent<Animator>();
            var sync = go.AddComponent<StatueThingySync>();
            var t = typeof(StatueThingySync);
            t.GetField("poseTriggers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(sync, triggers);
            if (withAnimator) t.GetField("animator", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(sync, animator);
            return (sync, animator);
        }

        [Fact]
        public void PoseFollowsTheMapSeed()
        {
            var round = GameFixture.Round;
            round.Ship.randomMapSeed = 77;
            var triggers = new[] { "PoseA", "PoseB", "PoseC", "PoseD" };
            var (first, animator1) = PlaceStatue(triggers);
            FrameClock.Run(0.1f);
            // The seed changes before the clone is made, so the clone's pose shows each statue
            // reads the seed when it starts, not once for all statues.
            round.Ship.randomMapSeed = 5;
            var animator2 = Object.Instantiate(first.gameObject).GetComponent<Animator>();
            FrameClock.Run(0.1f);

            Assert.True(first.GetComponent<NetworkObject>().IsSpawned);
            // Each animator must hold exactly one trigger, so the pose is set once and not again
            // on later frames.
            Assert.Equal(new[] { triggers[new System.Random(77).Next(0, triggers.Length)] }, animator1.triggers);
            Assert.Equal(new[] { triggers[new System.Random(5).Next(0, triggers.Length)] }, animator2.triggers);
        }

        [Fact]
        public void PoseWaitsForTheAnimator()
        {
            var round = GameFixture.Round;
            round.Ship.randomMapSeed = 5;
            var (sync, animator) = PlaceStatue(new[] { "Only" }, withAnimator: false);
            FrameClock.Run(0.1f);
            // Without an animator nothing fires. Setting the field afterwards and running again
            // must still fire the pose, so a missing animator delays the choice rather than
            // dropping it.
            Assert.Empty(animator.triggers);

            typeof(StatueThingySync).GetField("animator", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(sync, animator);
            FrameClock.Run(0.1f);
            Assert.Equal(new[] { "Only" }, animator.triggers);
        }
    }
}
