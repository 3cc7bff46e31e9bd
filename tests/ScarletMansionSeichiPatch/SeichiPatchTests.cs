/*
 * Tests a patch plugin that turns on a volume in an additively loaded scene named Seichi when a
 * round lands on a level with the mansion dungeon placed. It also checks that the plugin adds
 * nothing when the mansion plugin is missing or is given version 1.3.26. PlaceMansion builds the
 * dungeon hierarchy and delivers the completion call before any landing. The first test runs three
 * landings through the shared GameFixture round and log. The second test swaps entries in the
 * loader's plugin table, adds the patch component again, and restores the table, the patch's
 * Instance and the new object afterwards, so later tests find the loader as it was.
 */
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using DunGen;
using HarmonyLib;
using ScarletMansion.GamePatch.Components.TreasureRoom;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.ScarletMansionSeichiPatchPart
{
    public class SeichiPatchTests
    {
        /// <summary>The mansion's dungeon as the generator places it: a tile holding a treasure room event, its receivers told on completion.</summary>
        private static GameObject PlaceMansion()
        {
            var dungeon = new GameObject("Dungeon").AddComponent<Dungeon>();
            var tile = new GameObject("Library").AddComponent<Tile>();
            tile.transform.SetParent(dungeon.transform);
            new GameObject("Event").AddComponent<TreasureRoomBookPullEvent>().transform.SetParent(tile.transform);
            // Delivers the completion call by hand to every receiver under the dungeon, as
            // generation finishing would, so the treasure room event has seen this dungeon before
            // a landing.
            foreach (var receiver in dungeon.GetComponentsInChildren<IDungeonCompleteReceiver>()) receiver.OnDungeonComplete(dungeon);
            return dungeon.gameObject;
        }

        [Fact]
        public void InAMansionRoundTheSeichiVolumeIsEnabled()
        {
            var round = GameFixture.Round;
            Assert.True(GameFixture.Log.Has("Plugin Scarlet Mansion Seichi Patch has been added!"));
            // The volume lives at Environment/RaphtaliaVolume inside the loaded scene. It starts
            // disabled so that only the landing can explain it being enabled afterwards.
            SceneManager.LoadScene("Seichi", LoadSceneMode.Additive);
            var environment = new GameObject("Environment");
            SceneManager.MoveGameObjectToScene(environment, SceneManager.GetSceneByName("Seichi"));
            var holder = new GameObject("RaphtaliaVolume");
            holder.transform.SetParent(environment.transform);
            var volume = holder.AddComponent<Volume>();
            volume.enabled = false;
            var mansion = PlaceMansion();
            try
            {
                // Landing on levels[2] with the mansion placed must switch the volume on.
                round.Land(round.Ship.levels[2]);
                Assert.True(volume.enabled);
                round.Leave();
                Object.Destroy(mansion);

                // The volume is reset and the mansion destroyed, then a landing on levels[1] must
                // leave it off. This shows enabling depends on the level and mansion, not on
                // landing alone.
                volume.enabled = false;
                round.Land(round.Ship.levels[1]);
                Assert.False(volume.enabled);
                round.Leave();

                // With the scene unloaded, a mansion landing must add exactly one compatibility
                // warning rather than fail. Counting before and after keeps warnings already in
                // the shared log from affecting the result.
                SceneManager.UnloadScene("Seichi");
                int warned = GameFixture.Log.Lines.Count(l => l.Contains("Couldn't setup SDM/Seichi compatibility feature"));
                mansion = PlaceMansion();
                round.Land(round.Ship.levels[2]);
                Assert.Equal(warned + 1, GameFixture.Log.Lines.Count(l => l.Contains("Couldn't setup SDM/Seichi compatibility feature")));
                round.Leave();
            }
            finally
            {
                Object.Destroy(mansion);
                // An assertion failing earlier can leave the scene loaded, so the name check
                // decides whether it still needs unloading.
                if (SceneManager.GetSceneByName("Seichi").name == "Seichi") SceneManager.UnloadScene("Seichi");
            }
        }

        [Theory]
        [InlineData(null)]
        [InlineData("1.3.26")]
        public void WithoutANewEnoughMansionNothingIsPatched(string version)
        {
            // Loading puts both the mansion and the patch in the loader table. The postfix count
            // on SetPowerOffAtStart and the count of added messages are baselines that the new
            // component must not raise.
            GameFixture.Load();
            const string guid = ScarletMansionSeichiPatch.Plugin.targetModGUID;
            var mansion = Chainloader.PluginInfos[guid];
            var own = Chainloader.PluginInfos[ScarletMansionSeichiPatch.Plugin.modGUID];
            var ownInstance = own.Instance;
            var method = AccessTools.Method(typeof(RoundManager), "SetPowerOffAtStart");
            int postfixes = Harmony.GetPatchInfo(method).Postfixes.Count;
            int added = GameFixture.Log.Lines.Count(l => l.Contains("Seichi Patch has been added!"));
            // With null, the mansion entry is removed. With a version string, it is replaced by an
            // entry whose metadata is written through reflection with that version under the
            // mansion's GUID.
            if (version == null) Chainloader.PluginInfos.Remove(guid);
            else
            {
                var old = new PluginInfo();
                typeof(PluginInfo).GetProperty("Metadata").SetValue(old, new BepInPlugin(guid, "Scarlet Mansion", version));
                Chainloader.PluginInfos[guid] = old;
            }
            var go = new GameObject("Seichi Patch");
            try
            {
                // Adding the component runs the plugin's startup. It must register no new postfix
                // and log no added message.
                go.AddComponent<ScarletMansionSeichiPatch.Plugin>();
                Assert.Equal(postfixes, Harmony.GetPatchInfo(method).Postfixes.Count);
                Assert.Equal(added, GameFixture.Log.Lines.Count(l => l.Contains("Seichi Patch has been added!")));
            }
            finally
            {
                // Puts back the real mansion entry and the Instance recorded before, so the loaded
                // patch stays the registered one for later tests.
                Chainloader.PluginInfos[guid] = mansion;
                typeof(PluginInfo).GetProperty("Instance").SetValue(own, ownInstance);
                Object.Destroy(go);
            }
        }
    }
}
