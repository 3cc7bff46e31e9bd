/*
 * Tests how the football plugin joins the game: its config entries and menu items, action weights
 * drawn from config, the enemy and toy added to moons, the bestiary file, the HUD overlay and the
 * chat and hit tracking, network prefabs, the toy summoning the enemy, language tokens, emote
 * tracking and the song visualizer. The Football helpers give reflection access to the plugin's
 * config and internal statics. They also clear entities and build ships and moons with other mods'
 * LethalLib registrations removed for a while, so only the football's own additions appear.
 * Several tests change config values or static flags and put them back in finally blocks or at the
 * end.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Alnolin.FootballEntity;
using Alnolin.FootballEntity.Language;
using Alnolin.FootballEntity.SimonSays;
using Alnolin.FootballEntity.Visualizer;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using EmotesAPI;
using LethalConfig;
using LethalConfig.ConfigItems;
using Unity.Netcode;
using UnityEngine;
using Xunit;

namespace Tests.FootballEntityPart
{
    internal static class Football
    {
        /// <summary>
        /// The config of the loaded plugin instance, looked up in the BepInEx chainloader by the
        /// plugin's GUID.
        /// </summary>
        public static ConfigFile Config => Chainloader.PluginInfos[Plugin.pluginGUID].Instance.Config;
        /// <summary>
        /// Passing true makes GetType throw when the type is absent, instead of returning null.
        /// </summary>
        public static Type Internal(string name) => typeof(Plugin).Assembly.GetType(name, true);
        /// <summary>
        /// Reads a static field, public or not, with a null target.
        /// </summary>
        public static object Static(string type, string field) => Internal(type).GetField(field, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);

        /// <summary>Removes every football entity, so the next one spawned is the live one.</summary>
        public static void Clear()
        {
            // Passing true includes inactive entities. DestroyImmediate removes them at once, so a
            // spawn in the same frame finds none.
            foreach (var ai in UnityEngine.Object.FindObjectsOfType<FootballAI>(true)) UnityEngine.Object.DestroyImmediate(ai.gameObject);
        }

        /// <summary>Runs make with the other parts' content registrations set aside, so only the football's own passes add to what it builds.</summary>
        public static T WithoutOtherRegistrations<T>(Func<T> make)
        {
            // Copies both LethalLib lists before clearing them. The finally block appends the
            // copies back even if make throws, after anything make added.
            var enemies = LethalLib.Modules.Enemies.spawnableEnemies.ToList();
            var scrap = LethalLib.Modules.Items.scrapItems.ToList();
            LethalLib.Modules.Enemies.spawnableEnemies.Clear();
            LethalLib.Modules.Items.scrapItems.Clear();
            try { return make(); }
            finally
            {
                LethalLib.Modules.Enemies.spawnableEnemies.AddRange(enemies);
                LethalLib.Modules.Items.scrapItems.AddRange(scrap);
            }
        }

        /// <summary>
        /// The ship is built inactive so its levels are set before it starts. The static Instance
        /// is then written back to the previous ship, so the new one is reached only through the
        /// returned reference.
        /// </summary>
        public static StartOfRound NewShip(params SelectableLevel[] levels)
        {
            var old = StartOfRound.Instance;
            var go = new GameObject("Ship");
            go.SetActive(false);
            var ship = go.AddComponent<StartOfRound>();
            ship.levels = levels;
            go.SetActive(true);
            typeof(StartOfRound).GetProperty("Instance").SetValue(null, old);
            return ship;
        }

        /// <summary>
        /// One scrap entry per rarity given, each with a new Item. With no rarities, the moon has
        /// no scrap.
        /// </summary>
        public static SelectableLevel Moon(string risk, params int[] scrap)
        {
            var moon = ScriptableObject.CreateInstance<SelectableLevel>();
            moon.riskLevel = risk;
            moon.spawnableScrap = scrap.Select(r => new SpawnableItemWithRarity { spawnableItem = ScriptableObject.CreateInstance<Item>(), rarity = r }).ToList();
            return moon;
        }
    }

    public class FootballEntityTests
    {
        [Fact]
        public void ConfigEntriesAndMenuItemsAreBound()
        {
            GameFixture.Load();
            Assert.True(GameFixture.Log.Has("[F] Loaded."));
            var config = Football.Config;
            // Language Key accepts only "en" and "fr". Its default is "fr" when the current
            // culture's language is French, and "en" otherwise.
            var lang = (ConfigEntry<string>)config[new ConfigDefinition("General", "Language Key")];
            Assert.Equal(new[] { "en", "fr" }, ((AcceptableValueList<string>)lang.Description.AcceptableValues).AcceptableValues);
            string culture = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            Assert.Equal(culture == "fr" ? "fr" : "en", lang.DefaultValue);
            Assert.False((bool)config[new ConfigDefinition("General", "Streamer Mode")].DefaultValue);
            // The risk keys must appear in this order: seven letter levels and then Other, eight
            // in all.
            var risks = config.Keys.Where(k => k.Section == "Spawn Rarity Per Risk Level").Select(k => k.Key).ToArray();
            Assert.Equal(new[] { "D", "C", "B", "A", "S", "S+", "SSS", "Other" }.Select(r => "Risk Level " + r), risks);
            var weights = config.Keys.Where(k => k.Section == "Simon Says Event Weights").Select(k => k.Key).ToArray();
            Assert.Equal(12, weights.Length);
            Assert.Contains("DontStopRunning", weights);

            var items = LethalConfigManager.Items;
            Assert.Contains(items, i => i is TextInputFieldConfigItem t && t.Name == "Language Key");
            Assert.Contains(items, i => i is BoolCheckBoxConfigItem t && t.Name == "Streamer Mode");
            // One integer field per risk level (8) and one per Simon Says weight (12).
            Assert.Equal(8 + 12, items.Count(i => i is IntInputFieldConfigItem));
            Assert.Contains(items, i => i is GenericButtonConfigItem b && b.ButtonText == "Preview Language Audio" && b.Section == "General");
        }

        [Fact]
        public void ConfiguredActionWeightIsTheDrawWeight()
        {
            GameFixture.Load();
            var entry = (ConfigEntry<int>)Football.Config[new ConfigDefinition("Simon Says Event Weights", "Jump")];
            var jump = Plugin.EnemyDef.enemyPrefab.GetComponent<FootballAI>().ActionInfos.Single(a => a.name == "Jump");
            int old = entry.Value;
            try
            {
                // The weight reads the config entry live, and a negative value reads as 0.
                entry.Value = 7;
                Assert.Equal(7, jump.Weight);
                entry.Value = -3;
                Assert.Equal(0, jump.Weight);
            }
            finally { entry.Value = old; }
        }

        [Fact]
        public void EnemyAndToyAreAddedToEveryUnsafeMoonOnce()
        {
            // A safe moon, a D moon with three scrap rarities, a D moon with no scrap, and a moon
            // with risk "Q", which has its own rarity below.
            var round = GameFixture.Round;
            var safe = Football.Moon("Safe", 10);
            var d = Football.Moon("D", 10, 20, 33);
            var d2 = Football.Moon("D");
            var odd = Football.Moon("Q", 8);
            // The ship is built with the other registrations removed, and the D moon has the
            // entity as soon as the ship starts.
            var ship = Football.WithoutOtherRegistrations(() => Football.NewShip(safe, d, d2));
            Assert.Single(d.Enemies);
            // The odd moon is added after the ship has started. After 0.2 s it has the entity too,
            // so levels added later are also handled.
            ship.levels = ship.levels.Append(odd).ToArray();
            FrameClock.Run(0.2f);

            Assert.Empty(safe.Enemies);
            Assert.Single(safe.spawnableScrap);
            foreach (var moon in new[] { d, d2, odd }) Assert.Single(moon.Enemies, e => e.enemyType == Plugin.EnemyDef);
            // Risk D gives rarity 3 and "Q" gives 18, and the two D moons share one entry object,
            // so a config change reaches both.
            Assert.Equal(3, d.Enemies[0].rarity);
            Assert.Equal(18, odd.Enemies[0].rarity);
            Assert.Same(d.Enemies[0], d2.Enemies[0]);
            // The toy goes only onto moons that have scrap: rarity 5 on the D moon and 2 on the
            // odd moon, none on the empty D moon, and it is added once to the item list.
            Assert.Equal(5, d.spawnableScrap.Single(s => s.spawnableItem == Plugin.ItemDef).rarity);
            Assert.Equal(2, odd.spawnableScrap.Single(s => s.spawnableItem == Plugin.ItemDef).rarity);
            Assert.Empty(d2.spawnableScrap);
            Assert.Single(ship.allItemsList.itemsList, i => i == Plugin.ItemDef);

            var entry = (ConfigEntry<int>)Football.Config[new ConfigDefinition("Spawn Rarity Per Risk Level", "Risk Level D")];
            try
            {
                // Setting Risk Level D to 11 updates both D moons at once. The fixture's B moon
                // keeps its own rarity of 6.
                entry.Value = 11;
                Assert.Equal(11, d.Enemies[0].rarity);
                Assert.Equal(11, d2.Enemies[0].rarity);
                Assert.Equal(6, round.Ship.levels.Single(l => l.riskLevel == "B").Enemies.Single(e => e.enemyType == Plugin.EnemyDef).rarity);
            }
            finally { entry.Value = 3; UnityEngine.Object.Destroy(ship.gameObject); }
        }

        /// <summary>
        /// A terminal whose only keyword is "info", with the given number of empty enemy files. It
        /// is built inactive and then activated, and one frame lets its Start run.
        /// </summary>
        private static Terminal NewTerminal(int files)
        {
            var go = new GameObject("Terminal");
            go.SetActive(false);
            var terminal = go.AddComponent<Terminal>();
            terminal.terminalNodes = ScriptableObject.CreateInstance<TerminalNodesList>();
            var info = ScriptableObject.CreateInstance<TerminalKeyword>();
            info.word = "info";
            terminal.terminalNodes.allKeywords = new[] { info };
            for (int i = 0; i < files; i++) terminal.enemyFiles.Add(ScriptableObject.CreateInstance<TerminalNode>());
            go.SetActive(true);
            FrameClock.Step();
            return terminal;
        }

        [Fact]
        public void BestiaryFileIsAddedOnceAndTheScanNodeTakesItsId()
        {
            GameFixture.Load();
            var terminal = Football.WithoutOtherRegistrations(() => NewTerminal(2));
            var info = terminal.terminalNodes.allKeywords[0];
            // With two files already present, the football file is appended at index 2, and both
            // the file and the prefab's scan node take id 2.
            Assert.Same(Plugin.EnemyNode, terminal.enemyFiles[2]);
            Assert.Equal(2, Plugin.EnemyNode.creatureFileID);
            Assert.Equal(2, Plugin.EnemyDef.enemyPrefab.GetComponentInChildren<ScanNodeProperties>().creatureScanID);
            // The football keyword is added once, uses "info" as its default verb, and info gains
            // exactly one noun pointing at the file.
            Assert.Single(terminal.terminalNodes.allKeywords, k => k.word == "football");
            Assert.Same(info, Plugin.EnemyKeyword.defaultVerb);
            Assert.Single(info.compatibleNouns, n => n.noun == Plugin.EnemyKeyword && n.result == Plugin.EnemyNode);

            // After dropping one file and running Start again, the count stays at 2 and info keeps
            // a single noun, so a second Start adds nothing.
            terminal.enemyFiles.RemoveAt(0);
            terminal.SendMessage("Start");
            Assert.Equal(2, terminal.enemyFiles.Count);
            Assert.Single(info.compatibleNouns);
            UnityEngine.Object.Destroy(terminal.gameObject);
        }

        [Fact]
        public void HudGetsTheHiddenOverlayAndTracksChatAndHits()
        {
            var round = GameFixture.Round;
            var ui = SSDisplayUI.Instance;
            Assert.NotNull(ui);
            // The overlay sits under the same parent as the HUD's typing indicator and starts
            // inactive.
            Assert.Same(round.Hud.typingIndicator.transform.parent, ui.transform.parent);
            Assert.True(ui.transform.IsChildOf(round.Hud.transform));
            Assert.False(ui.gameObject.activeSelf);
            // A second HUDManager leaves the overlay instance unchanged. HUDManager.Instance is
            // then written back so later code reaches the fixture's HUD.
            var second = new GameObject("HUD2").AddComponent<HUDManager>();
            Assert.Same(ui, SSDisplayUI.Instance);
            typeof(HUDManager).GetProperty("Instance").SetValue(null, round.Hud);

            Alnolin.FootballEntity.SimonSays.Actions.DontSpeak.hasTexted = false;
            // Chat with client id 1 leaves the flag unset, and only the message with id 0 sets it.
            round.Hud.AddTextToChatOnServer("hello", 1);
            Assert.False(Alnolin.FootballEntity.SimonSays.Actions.DontSpeak.hasTexted);
            round.Hud.AddTextToChatOnServer("hello", 0);
            Assert.True(Alnolin.FootballEntity.SimonSays.Actions.DontSpeak.hasTexted);

            var patch = "Alnolin.FootballEntity.SimonSays.Actions.PlayerControllerBPatch";
            var victim = round.Players[2];
            var before = Football.Static(patch, "lastHitPlayer");
            // A hit with last argument 3 leaves the recorded player unchanged. After a frame, a
            // hit on the victim with last argument 0 records the victim with the current time.
            round.Players[1].DamagePlayerFromOtherClientServerRpc(5, Vector3.zero, 3);
            Assert.Same(before, Football.Static(patch, "lastHitPlayer"));
            FrameClock.Step();
            victim.DamagePlayerFromOtherClientServerRpc(5, Vector3.zero, 0);
            Assert.Same(victim, Football.Static(patch, "lastHitPlayer"));
            Assert.Equal(Time.time, (float)Football.Static(patch, "lastHitTimestamp"));
            // Health is put back after the two 5-point hits.
            round.Players[1].health = victim.health = 100;
        }

        [Fact]
        public void EnemyAndToyAreNetworkPrefabs()
        {
            var round = GameFixture.Round;
            var prefabs = round.Network.NetworkConfig.Prefabs;
            Assert.True(prefabs.Contains(Plugin.EnemyDef.enemyPrefab));
            Assert.True(prefabs.Contains(Plugin.ItemDef.spawnPrefab));
        }

        /// <summary>
        /// Instantiates the toy and spawns it on the network, so its grab runs as a server-held
        /// item.
        /// </summary>
        private static TrainProp Toy(Vector3 at)
        {
            var toy = UnityEngine.Object.Instantiate(Plugin.ItemDef.spawnPrefab, at, Quaternion.identity).GetComponent<TrainProp>();
            toy.GetComponent<NetworkObject>().Spawn();
            return toy;
        }

        [Fact]
        public void FirstToyGrabSummonsTheEnemyOncePerRound()
        {
            var round = GameFixture.Round;
            Football.Clear();
            round.Ship.inShipPhase = false;
            // The once-per-round flag is reset, so this test's grab is the round's first.
            TrainProp.wasSpawnedThisRound = false;
            var holder = round.Players[0];

            // A grab inside the ship room summons nothing.
            var inShip = Toy(Vector3.zero);
            inShip.isInShipRoom = true;
            inShip.playerHeldBy = holder;
            inShip.GrabItem();
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<FootballAI>());

            var toy = Toy(Vector3.zero);
            toy.playerHeldBy = holder;
            toy.GrabItem();
            // The first grab outside summons exactly one entity, records the holder as its
            // summoner and marks the toy as held on the server.
            var ai = Assert.Single(UnityEngine.Object.FindObjectsOfType<FootballAI>());
            Assert.Same(holder, ai.PlayerSpawnedBy);
            Assert.True(toy.wasHeldOnServer);

            var another = Toy(Vector3.zero);
            another.playerHeldBy = holder;
            // A later grab in the same round adds no second entity.
            another.GrabItem();
            Assert.Single(UnityEngine.Object.FindObjectsOfType<FootballAI>());

            // Leaving clears the once-per-round flag. The ship flags are then set back to a landed
            // state for the tests that follow.
            round.Ship.ShipLeave();
            Assert.False(TrainProp.wasSpawnedThisRound);
            round.Ship.inShipPhase = false;
            round.Ship.shipIsLeaving = false;
            round.Ship.shipHasLanded = true;
            Football.Clear();
            foreach (var t in new[] { inShip, toy, another }) UnityEngine.Object.Destroy(t.gameObject);
        }

        [Fact]
        public void TokensResolveInTheChosenLanguageWithFallback()
        {
            GameFixture.Load();
            var key = Plugin.LanguageKey;
            string old = key.Value;
            try
            {
                // With French chosen, SS_START gives the French text and reports its pack as "fr",
                // while SS_JUMP resolves to "Jump!".
                key.Value = "fr";
                Assert.Equal("Jacques a dit", Lang.Get("SS_START").Text);
                Assert.Equal("Jump!", Lang.Get("SS_JUMP").Text);
                Assert.Equal("fr", Lang.Get("SS_START").Parent.Key);
                key.Value = "en";
                Assert.Equal("Simon Says", Lang.Get("SS_START").Text);
                // An unknown token returns null rather than throwing.
                Assert.Null(Lang.Get("NO_SUCH_TOKEN"));

                var giggle = Lang.Get("SS_GIGGLE");
                // GetAudio(4) returns the same clip as Audio[1], random indices fall between 0 and
                // 2, and a token with no clips returns null.
                Assert.Same(giggle.Audio[1], giggle.GetAudio(4));
                Assert.InRange(giggle.GetRandomAudioIndex(), 0, 2);
                Assert.Null(ScriptableObject.CreateInstance<LanguageToken>().GetAudio());

                // A pack with an empty slot still holds the tokens after it.
                var pack = ScriptableObject.CreateInstance<LanguagePack>();
                var token = ScriptableObject.CreateInstance<LanguageToken>();
                token.name = "SS_EXTRA";
                pack.Tokens = new System.Collections.Generic.List<LanguageToken> { null, token };
                // Awake is called again by reflection because the token list was assigned after
                // the pack was created. Awake must skip the null slot and still index the token
                // after it.
                typeof(LanguagePack).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pack, null);
                Assert.Same(token, pack.Get("SS_EXTRA"));

                var button = LethalConfigManager.Items.OfType<GenericButtonConfigItem>().Single(b => b.ButtonText == "Preview Language Audio");
                // The preview button plays one of the intro or fake intro clips on an object named
                // Football_Audio_Test.
                button.ButtonHandler();
                var source = GameObject.Find("Football_Audio_Test").GetComponent<AudioSource>();
                Assert.True(source.isPlaying);
                Assert.Contains(source.clip, Lang.Get("SS_INTRO").Audio.Concat(Lang.Get("SS_INTRO_FAKE").Audio));
            }
            finally { key.Value = old; }
        }

        [Fact]
        public void EmotesOfTheLocalPlayerAreTracked()
        {
            GameFixture.Load();
            var compat = "Alnolin.FootballEntity.Compatibility.CustomEmotesAPI_Compatibility";
            // The emote compatibility is on. A local rig playing "Dance" sets the flag, a rig that
            // is not local playing "none" does not clear it, and the local rig playing "none"
            // does.
            Assert.True((bool)Football.Static(compat, "enabled"));
            var local = new GameObject("Rig").AddComponent<BoneMapper>();
            local.local = true;
            var remote = new GameObject("Rig2").AddComponent<BoneMapper>();
            local.PlayAnim("Dance");
            Assert.True((bool)Football.Static(compat, "isEmoting"));
            remote.PlayAnim("none");
            Assert.True((bool)Football.Static(compat, "isEmoting"));
            local.PlayAnim("none");
            Assert.False((bool)Football.Static(compat, "isEmoting"));
            UnityEngine.Object.Destroy(local.gameObject);
            UnityEngine.Object.Destroy(remote.gameObject);
        }

        [Fact]
        public void VisualizerScalesOnBeatsOfThePlayingSong()
        {
            // The HUD is read only for its side effects, so the overlay exists before it is
            // fetched.
            GameFixture.Round.Hud.ToString();
            var ui = SSDisplayUI.Instance;
            var visual = ui.GetComponentInChildren<AudioSyncScale>(true);
            var song = new GameObject("Song").AddComponent<AudioSource>();
            // Ten seconds of mono audio at 44100 Hz. In each half-second period of 22050 samples,
            // samples 11025 to 15434 are 0.8 and the rest are 0, so a loud 0.1 s burst runs from
            // 0.25 s to 0.35 s.
            song.clip = AudioClip.Create("Song", 44100 * 10, 1, 44100, false);
            song.clip.SetData(Enumerable.Range(0, 44100 * 10).Select(i => i % 22050 >= 11025 && i % 22050 < 15435 ? 0.8f : 0f).ToArray(), 0);
            try
            {
                SSDisplayUI.SetVisible(true);
                song.Play();
                SSDisplayUI.SetSong("Song", song);
                Assert.Equal("Song", ui.SongLabel.text);
                // At 0.2 s no burst has started, so the scale is still about 1. At 0.3 s the first
                // burst is playing and the scale rises above 1.2.
                FrameClock.Run(0.2f);
                Assert.Equal(1f, visual.transform.localScale.x, 2);
                FrameClock.Run(0.1f);
                Assert.True(visual.transform.localScale.x > 1.2f);
                // Two seconds after the song stops, the scale has fallen back under 1.1 and the
                // spectrum value reads 0.
                song.Stop();
                FrameClock.Run(2f);
                Assert.True(visual.transform.localScale.x < 1.1f);
                Assert.Equal(0f, AudioSpectrum.spectrumValue);
            }
            finally { SSDisplayUI.SetSong(null); SSDisplayUI.SetVisible(false); UnityEngine.Object.Destroy(song.gameObject); }
        }
    }
}
