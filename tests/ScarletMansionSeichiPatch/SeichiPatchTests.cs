using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using HarmonyLib;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.ScarletMansionSeichiPatchPart
{
    public class SeichiPatchTests
    {
        [Fact]
        public void WithTheMansionActiveTheSeichiVolumeIsEnabled()
        {
            var rounds = GameFixture.Round.Rounds;
            Assert.True(GameFixture.Log.Has("Plugin Scarlet Mansion Seichi Patch has been added!"));
            SceneManager.LoadScene("Seichi", LoadSceneMode.Additive);
            var environment = new GameObject("Environment");
            SceneManager.MoveGameObjectToScene(environment, SceneManager.GetSceneByName("Seichi"));
            var holder = new GameObject("RaphtaliaVolume");
            holder.transform.SetParent(environment.transform);
            var volume = holder.AddComponent<Volume>();
            volume.enabled = false;
            try
            {
                rounds.SetPowerOffAtStart();
                Assert.False(volume.enabled);
                ScarletMansion.DunGenPatch.Patch.active = true;
                rounds.SetPowerOffAtStart();
                Assert.True(volume.enabled);

                SceneManager.UnloadScene("Seichi");
                rounds.SetPowerOffAtStart();
                Assert.True(GameFixture.Log.Has("Couldn't setup SDM/Seichi compatibility feature"));
            }
            finally
            {
                ScarletMansion.DunGenPatch.Patch.active = false;
                if (SceneManager.GetSceneByName("Seichi").name == "Seichi") SceneManager.UnloadScene("Seichi");
            }
        }

        [Theory]
        [InlineData(null)]
        [InlineData("1.3.26")]
        public void WithoutANewEnoughMansionNothingIsPatched(string version)
        {
            GameFixture.Load();
            const string guid = ScarletMansionSeichiPatch.Plugin.targetModGUID;
            var mansion = Chainloader.PluginInfos[guid];
            var own = Chainloader.PluginInfos[ScarletMansionSeichiPatch.Plugin.modGUID];
            var ownInstance = own.Instance;
            var method = AccessTools.Method(typeof(RoundManager), "SetPowerOffAtStart");
            int postfixes = Harmony.GetPatchInfo(method).Postfixes.Count;
            int added = GameFixture.Log.Lines.Count(l => l.Contains("Seichi Patch has been added!"));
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
                go.AddComponent<ScarletMansionSeichiPatch.Plugin>();
                Assert.Equal(postfixes, Harmony.GetPatchInfo(method).Postfixes.Count);
                Assert.Equal(added, GameFixture.Log.Lines.Count(l => l.Contains("Seichi Patch has been added!")));
            }
            finally
            {
                Chainloader.PluginInfos[guid] = mansion;
                typeof(PluginInfo).GetProperty("Instance").SetValue(own, ownInstance);
                Object.Destroy(go);
            }
        }
    }
}
