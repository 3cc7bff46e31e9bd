/*
 * Tests the SyroRel plugin's noisemaker props in the shared round. Covered are registration as
 * scrap, mode switching and clip stepping, use sounds, HUD control tips, data sent to joining
 * clients, save and load, and which Oblebex variant model shows. InteractLeftRight(false) toggles
 * radio mode and InteractLeftRight(true) steps the clip. Items come from the ship's full item list
 * through the local Spawn helper. Each test drops what its players hold and destroys the item at
 * the end, so the next test starts with no prop in play.
 */
using System.Linq;
using BepInEx.Bootstrap;
using com.github.valrovia.SyroRel.MonoBehaviours;
using Unity.Netcode;
using UnityEngine;
using Xunit;

namespace Tests.SyroRel
{
    public class SyroRelTests
    {
        /// <summary>Spawns the registered item as the game spawns scrap; its Start runs with the next frames unless told not to.</summary>
        private static T Spawn<T>(string itemName, bool start = true) where T : RadioNoisemakerProp
        {
            // Single fails if the name is missing or listed twice.
            var item = GameFixture.Round.Ship.allItemsList.itemsList.Single(i => i.itemName == itemName);
            var go = Object.Instantiate(item.spawnPrefab);
            go.GetComponent<NetworkObject>().Spawn();
            // 0.1 s of frames lets Start run. With start false, the item is returned before Start,
            // so saved data can be loaded first.
            if (start) FrameClock.Run(0.1f);
            return go.GetComponent<T>();
        }

        /// <summary>
        /// DestroyImmediate removes the item at once, before the next spawn or joiner check.
        /// </summary>
        private static void Remove(Component item) => Object.DestroyImmediate(item.gameObject);

        [Fact]
        public void PluginLoadsAndRegistersBothItemsAsScrap()
        {
            var round = GameFixture.Round;
            Assert.IsType<Plugin>(Chainloader.PluginInfos["com.github.valrovia.SyroRel"].Instance);
            Assert.True(GameFixture.Log.Has("SyroRel v1.0.0 has loaded!"));
            var scrap = round.Ship.levels[1].spawnableScrap.Select(s => s.spawnableItem).ToList();
            Assert.IsType<RadioNoisemakerProp>(scrap.Single(i => i.itemName == "Radio Noisemaker").spawnPrefab.GetComponent<GrabbableObject>());
            Assert.IsType<Oblebex>(scrap.Single(i => i.itemName == "Oblebex").spawnPrefab.GetComponent<GrabbableObject>());
        }

        [Fact]
        public void QTogglesRadioModeAndEStepsThroughClips()
        {
            var player = GameFixture.Round.Players[0];
            var prop = Spawn<RadioNoisemakerProp>("Radio Noisemaker");
            player.BeginGrabObject(prop);

            // Outside radio mode, stepping does nothing: the clip stays 0.
            player.InteractLeftRight(true);
            Assert.False(prop.IsRadioMode);
            Assert.Equal(0, prop.ClipIndex);

            player.InteractLeftRight(false);
            Assert.True(prop.IsRadioMode);
            // Select is lazy, so the presses happen when ToArray runs below. With three clips,
            // stepping from 0 wraps as 1, 2, 0.
            var seen = Enumerable.Range(0, prop.NoiseSFX.Length).Select(_ => { player.InteractLeftRight(true); return prop.ClipIndex; });
            Assert.Equal(new[] { 1, 2, 0 }, seen.ToArray());

            player.InteractLeftRight(false);
            Assert.False(prop.IsRadioMode);
            player.DiscardHeldObject();
            Remove(prop);
        }

        [Fact]
        public void UseSqueaksOrPlaysTheSelectedClip()
        {
            var player = GameFixture.Round.Players[0];
            var prop = Spawn<RadioNoisemakerProp>("Radio Noisemaker");
            var audio = prop.GetComponent<AudioSource>();
            player.BeginGrabObject(prop);

            player.ActivateItem();
            // Outside radio mode, a squeeze plays one of the noise clips.
            Assert.Contains(audio.played.Last(), prop.NoiseSFX);

            // Radio mode on, then two steps select clip 2, which each of the five uses replays.
            player.InteractLeftRight(false);
            player.InteractLeftRight(true);
            player.InteractLeftRight(true);
            for (int i = 0; i < 5; i++)
            {
                player.ActivateItem();
                Assert.Same(prop.NoiseSFX[2], audio.played.Last());
            }
            player.DiscardHeldObject();
            Remove(prop);
        }

        [Fact]
        public void ControlTipsFollowModeAndClipOfTheLocalHolder()
        {
            var round = GameFixture.Round;
            var hud = round.Hud;
            var prop = Spawn<RadioNoisemakerProp>("Radio Noisemaker");
            round.Players[0].BeginGrabObject(prop);
            // Outside radio mode, the third tip line is empty.
            Assert.Equal(new[] { "Squeeze : [LMB]", "Switch Mode : [Q]", "" }, hud.controlTipLines);
            round.Players[0].InteractLeftRight(false);
            // Clip numbers in the tip start at 1, so ClipIndex 0 shows as #1 and ClipIndex 1 as
            // #2.
            Assert.Equal(new[] { "Squeeze #1 : [LMB]", "Switch Mode : [Q]", "Next Clip : [E]" }, hud.controlTipLines);
            round.Players[0].InteractLeftRight(true);
            Assert.Equal("Squeeze #2 : [LMB]", hud.controlTipLines[0]);
            round.Players[0].DiscardHeldObject();

            // Another player's item does not redraw the local HUD.
            round.Players[1].BeginGrabObject(prop);
            // Player 1 toggles the mode, but the local HUD still shows the line from before.
            round.Players[1].InteractLeftRight(false);
            Assert.Equal("Squeeze #2 : [LMB]", hud.controlTipLines[0]);
            round.Players[1].DiscardHeldObject();
            Remove(prop);
        }

        [Fact]
        public void EquipRoutesQAndEToTheItemAndDiscardReleasesThem()
        {
            var player = GameFixture.Round.Players[0];
            var prop = Spawn<RadioNoisemakerProp>("Radio Noisemaker");
            player.BeginGrabObject(prop);
            // Equipping the prop sets the player's Q/E routing flag.
            Assert.True(player.equippedUsableItemQE);

            player.DiscardHeldObject();
            Assert.False(player.equippedUsableItemQE);
            Assert.False(prop.isHeld);
            // The prop is forced back in as the held object, yet Q does not switch its mode,
            // because discard removed the routing.
            player.currentlyHeldObjectServer = prop;
            player.InteractLeftRight(false);
            Assert.False(prop.IsRadioMode);
            player.currentlyHeldObjectServer = null;
            Remove(prop);
        }

        [Fact]
        public void LateJoinerReceivesModeClipAndVariant()
        {
            var round = GameFixture.Round;
            var oblebex = Spawn<Oblebex>("Oblebex");
            round.Players[0].BeginGrabObject(oblebex);
            // Sets radio mode and steps to clip 1 before the joiner connects.
            round.Players[0].InteractLeftRight(false);
            round.Players[0].InteractLeftRight(true);
            // Log lines of this item begin with its UniqueId.
            string prefix = $"[Oblebex : {oblebex.UniqueId}] Received data.";

            // A client connecting makes the item log the mode, clip and variant it sends.
            NetworkManager.Singleton.ConnectClient(7);
            NetworkManager.Singleton.DisconnectClient(7);
            Assert.True(GameFixture.Log.Has($"{prefix} (IsRadioMode: True, ClipIndex: 1)"));
            Assert.True(GameFixture.Log.Has($"{prefix} (VariantIndex: {oblebex.VariantIndex})"));

            // Once despawned the item no longer answers joiners.
            round.Players[0].DiscardHeldObject();
            Remove(oblebex);
            // Counts this item's log lines, so the check below sees whether another joiner adds
            // any.
            int before = GameFixture.Log.Lines.Count(l => l.Contains(prefix));
            NetworkManager.Singleton.ConnectClient(8);
            NetworkManager.Singleton.DisconnectClient(8);
            Assert.Equal(before, GameFixture.Log.Lines.Count(l => l.Contains(prefix)));
        }

        [Fact]
        public void SaveStoresAndLoadRestoresModeClipAndVariant()
        {
            var round = GameFixture.Round;
            var saved = Spawn<Oblebex>("Oblebex");
            round.Players[0].BeginGrabObject(saved);
            round.Players[0].InteractLeftRight(false);
            round.Players[0].InteractLeftRight(true);
            round.Players[0].DiscardHeldObject();
            int variant = saved.VariantIndex;
            // The saved data is the item's UniqueId; its mode, clip and variant are logged as
            // saved under that id.
            int data = saved.GetItemDataToSave();
            Assert.Equal(saved.UniqueId, data);
            Assert.True(GameFixture.Log.Has($"[Oblebex : {data}] Saved item data. (IsRadioMode: True, ClipIndex: 1)"));
            Assert.True(GameFixture.Log.Has($"[Oblebex : {data}] Saved item data. (VariantIndex: {variant})"));
            Remove(saved);

            // The reloaded item first rolls its own variant; pick one whose roll differs so the load shows.
            Oblebex loaded;
            // Spawns without Start until the rolled variant differs from the saved one. After more
            // than 30 tries, at most 32 spawns, the last one is kept either way.
            for (int tries = 0; ; tries++)
            {
                loaded = Spawn<Oblebex>("Oblebex", start: false);
                if (loaded.VariantIndex != variant || tries > 30) break;
                Remove(loaded);
            }
            // Loads before Start runs, then gives it frames, so the loaded values must outlast
            // Start.
            loaded.LoadItemSaveData(data);
            FrameClock.Run(0.1f);
            Assert.Equal(data, loaded.UniqueId);
            Assert.True(loaded.IsRadioMode);
            Assert.Equal(1, loaded.ClipIndex);
            Assert.Equal(variant, loaded.VariantIndex);
            Assert.True(loaded.Variants[variant].ModelObject.activeSelf);
            Assert.True(GameFixture.Log.Has($"[Oblebex : {data}] Loaded item data. (IsRadioMode: True, ClipIndex: 1)"));
            Remove(loaded);

            // An id with nothing saved loads the defaults.
            var fresh = Spawn<RadioNoisemakerProp>("Radio Noisemaker", start: false);
            // An id with nothing saved (data + 1) gives radio mode off and clip 0.
            fresh.LoadItemSaveData(data + 1);
            Assert.False(fresh.IsRadioMode);
            Assert.Equal(0, fresh.ClipIndex);
            Remove(fresh);
        }

        [Fact]
        public void OblebexShowsOnlyItsVariantAndHidesWhilePocketed()
        {
            var player = GameFixture.Round.Players[0];
            var oblebex = Spawn<Oblebex>("Oblebex");
            Assert.InRange(oblebex.VariantIndex, 0, oblebex.Variants.Count - 1);
            // A variant counts as shown when its model is active and all its renderers are
            // enabled.
            bool[] Shown() => oblebex.Variants.Select(v => v.ModelObject.activeSelf && v.ModelObject.GetComponentsInChildren<Renderer>(true).All(r => r.enabled)).ToArray();
            var only = Enumerable.Range(0, oblebex.Variants.Count).Select(i => i == oblebex.VariantIndex).ToArray();
            Assert.Equal(only, Shown());
            // Every variant model sits under the item, so it moves and hides with the item.
            Assert.All(oblebex.Variants, v => Assert.True(v.ModelObject.transform.IsChildOf(oblebex.transform)));

            player.BeginGrabObject(oblebex);
            // Pocketing disables every renderer. Equipping shows only the rolled variant again.
            oblebex.PocketItem();
            Assert.All(oblebex.GetComponentsInChildren<Renderer>(true), r => Assert.False(r.enabled));
            oblebex.EquipItem();
            Assert.Equal(only, Shown());
            player.DiscardHeldObject();
            Remove(oblebex);
        }
    }
}
