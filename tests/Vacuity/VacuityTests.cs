/*
 * Tests for the Vacuity moon plug-in, run against a simulated round, with time advanced through
 * FrameClock. They check the config file and its one-shot save reset, the ship landing clip
 * override, season and cutscene selection, boombox restart, elevator and bunker door timing,
 * seeded landmine culling and the radiation tip. Each test builds its scene through Make, which
 * records every object so Dispose can destroy it. Plug-in settings are static fields on the
 * plug-in class, so the constructor resets them before each test and tests overwrite them as
 * needed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx.Bootstrap;
using BusTorsanor.Patches;
using Unity.Netcode;
using UnityEngine;
using VacuityTorsanor.Patches;
using Xunit;
using Vacuity = VacuityTorsanor.VacuityTorsanor;

namespace Tests.VacuityMoon
{
    public class VacuityTests : IDisposable
    {
        private const string Guid = "lanrifen.Ce.Vacuity";
        /// <summary>
        /// Reload removes each of these ids from NetworkManager's RPC table before it adds a second
        /// plug-in component.
        /// </summary>
        private static readonly uint[] RpcIds = { 1849749306u, 3577632944u, 1964511085u, 2959014072u, 408892450u, 2589715123u, 100129372u, 712420259u, 3053071387u, 299160354u };
        /// <summary>
        /// Every GameObject made through Make, destroyed in Dispose so that no test sees another
        /// test's scene.
        /// </summary>
        private readonly List<GameObject> created = new List<GameObject>();

        /// <summary>
        /// Resets shared round state before each test. The static settings get the same values the
        /// config test expects in the written file: index 2, fixed cutscene off, fixed season off,
        /// winter on.
        /// </summary>
        public VacuityTests()
        {
            var round = GameFixture.Round;
            // The cutscene manager waits until all players are loaded, so this list starts empty
            // and a test fills it only through AllPlayersLoaded.
            round.Ship.fullyLoadedPlayers.Clear();
            (Vacuity.fixedSeason, Vacuity.winterMode, Vacuity.fixedCutsceneToggled, Vacuity.fixedCutsceneIndex) = (false, true, false, 2);
        }

        /// <summary>
        /// Unity's Object.Destroy is deferred to the end of the frame, so one frame is stepped to
        /// make the destroyed objects actually go away before the next test.
        /// </summary>
        public void Dispose()
        {
            foreach (var go in created) UnityEngine.Object.Destroy(go);
            FrameClock.Step();
        }

        private GameObject Make(string name, params Type[] components)
        {
            var go = new GameObject(name, components);
            created.Add(go);
            return go;
        }

        /// <summary>
        /// Adds a NetworkObject next to the component, because the networked behaviours under test
        /// need one on their GameObject.
        /// </summary>
        private T Place<T>(string name) where T : Component => Make(name, typeof(NetworkObject)).AddComponent<T>();

        /// <summary>
        /// Marks every round player as fully loaded. Per the season and cutscene tests, this is
        /// what lets the manager pick its season and cutscene.
        /// </summary>
        private static void AllPlayersLoaded() => GameFixture.Round.Ship.fullyLoadedPlayers.AddRange(GameFixture.Round.Players.Select(p => p.playerClientId));

        /// <summary>
        /// Builds a fresh plug-in component so that it reads the config file again. It returns that
        /// component and leaves the registered plug-in info pointing at the first instance.
        /// </summary>
        private static Vacuity Reload()
        {
            var info = Chainloader.PluginInfos[Guid];
            var instance = info.Instance;
            foreach (var id in RpcIds) NetworkManager.__rpc_func_table.Remove(id);
            // The finally block writes the first instance back into PluginInfo.Instance, so later
            // tests still reach the plug-in that the chainloader loaded, whatever the added
            // component set there.
            try { return Chainloader.ManagerObject.AddComponent<Vacuity>(); }
            finally { typeof(BepInEx.PluginInfo).GetProperty("Instance").SetValue(info, instance); }
        }

        [Fact]
        public void SettingsAreWrittenReadBackAndTheResetRunsOnce()
        {
            GameFixture.Load();
            var path = GameFixture.ConfigPath(Guid);
            var text = File.ReadAllText(path);
            // These keys and values are checked against the file the first load writes, so they
            // are the defaults.
            foreach (var key in new[] { "[General]", "Reset Mod Save Game = 0", "Fixed Cutscene Index = 2", "Fixed Cutscene Enabled = false", "Fixed season = false", "Fixed Winter = true" })
                Assert.Contains(key, text);

            // Writes a config that differs from every default, with the given reset value, then
            // loads it with a throwaway component.
            void Run(int reset)
            {
                File.WriteAllText(path, $"[General]\nReset Mod Save Game = {reset}\nFixed Cutscene Index = 5\nFixed Cutscene Enabled = true\nFixed season = true\nFixed Winter = false\n");
                UnityEngine.Object.Destroy(Reload());
            }
            // The calls below trace the reset. Run(0) leaves 3. Run(1) clears it to 0. Setting 3
            // and calling Run(1) again leaves 3, so a reset value that stays 1 acts only once.
            // Run(0) followed by Run(1) clears it again. The final Run(0) puts the setting back to
            // 0.
            PlayerPrefs.SetInt("Vac_CutsceneIndex", 3);
            Run(0);
            // One load with reset 0 is enough to copy all four file values into the static fields.
            Assert.Equal((5, true, true, false), (Vacuity.fixedCutsceneIndex, Vacuity.fixedCutsceneToggled, Vacuity.fixedSeason, Vacuity.winterMode));
            Assert.Equal(3, PlayerPrefs.GetInt("Vac_CutsceneIndex"));
            Run(1);
            Assert.Equal(0, PlayerPrefs.GetInt("Vac_CutsceneIndex"));
            PlayerPrefs.SetInt("Vac_CutsceneIndex", 3);
            Run(1);
            Assert.Equal(3, PlayerPrefs.GetInt("Vac_CutsceneIndex"));
            Run(0);
            Run(1);
            Assert.Equal(0, PlayerPrefs.GetInt("Vac_CutsceneIndex"));
            Run(0);
        }

        /// <summary>
        /// Creates the object named HangarShip. With animator false it stops there and returns
        /// null, which the missing-animator case relies on. Otherwise the controller lists one
        /// empty clip for each given name.
        /// </summary>
        private Animator Ship(bool animator = true, params string[] clips)
        {
            var ship = Make("HangarShip");
            if (!animator) return null;
            var a = ship.AddComponent<Animator>();
            a.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = clips.Select(c => new AnimationClip { name = c }).ToArray() };
            return a;
        }

        [Fact]
        public void ShipLandingClipIsReplacedAndRestored()
        {
            GameFixture.Load();
            // Of the two landing clips, only HangarShipLandB is overridden and HangarShipLandA
            // keeps its own clip.
            var animator = Ship(true, "HangarShipLandA", "HangarShipLandB");
            var original = animator.runtimeAnimatorController;
            var replacer = Make("Replacer").AddComponent<VHangarShipReplacer>();
            replacer.customClip = new AnimationClip { name = "VacuityLanding" };
            // The replacer acts on the next frame, not when it is added.
            FrameClock.Step();

            var over = Assert.IsType<AnimatorOverrideController>(animator.runtimeAnimatorController);
            Assert.Equal("VacuityLanding", over["HangarShipLandB"].name);
            Assert.Equal("HangarShipLandA", over["HangarShipLandA"].name);
            Assert.True(GameFixture.Log.Has("Replaced HangarShipLand with the custom animation clip."));

            // Destroying the replacer puts back the very same controller object, not a copy.
            UnityEngine.Object.Destroy(replacer);
            FrameClock.Step();
            Assert.Same(original, animator.runtimeAnimatorController);
            Assert.True(GameFixture.Log.Has("Reverted to the original HangarShipLand animation clip."));
        }

        [Theory]
        [InlineData(false, false, "HangarShip GameObject not found.")]
        [InlineData(true, false, "Animator component not found on HangarShip.")]
        [InlineData(true, true, "Animation clip HangarShipLand not found in the Animator.")]
        public void ShipLandingNamesWhatIsMissing(bool ship, bool animator, string error)
        {
            GameFixture.Load();
            var a = ship ? Ship(animator, "HangarShipLandA") : null;
            var replacer = Make("Replacer").AddComponent<VHangarShipReplacer>();
            replacer.customClip = new AnimationClip { name = "VacuityLanding" };
            // Lines are counted before and after, because the log is shared across tests and the
            // same error may already be in it.
            int seen = GameFixture.Log.Lines.Count(l => l.Contains(error));
            FrameClock.Step();
            Assert.True(GameFixture.Log.Lines.Count(l => l.Contains(error)) > seen);
            if (a != null) Assert.IsNotType<AnimatorOverrideController>(a.runtimeAnimatorController);
        }

        /// <summary>
        /// References to the scene objects PlaceMoon builds, kept so that assertions can inspect
        /// them after the manager has run.
        /// </summary>
        private class Moon
        {
            public VacuityCutsceneManager manager;
            public VCCactus cactus;
            public GameObject desert, snow, decals, ship, knife;
            public Material desertMat = new Material((Shader)null) { name = "desert" }, snowMat = new Material((Shader)null) { name = "snow" };
            public List<GameObject> cutscenes;
            public Animator worker, yellowGuy;
        }

        /// <summary>The moon's scene: the cutscene manager with what it refers to, the ship and its decals found by name.</summary>
        private Moon PlaceMoon()
        {
            // The ship and the decals are found by name, so these names must stay exactly as they
            // are.
            var m = new Moon { ship = Make("HangarShip"), decals = Make("_ShipDecals_"), desert = Make("Dunes"), snow = Make("Snowdrifts"), knife = Make("Knife") };
            m.cactus = Make("Cactus").AddComponent<VCCactus>();
            (m.cactus.cactusRenderer, m.cactus.desertMaterial, m.cactus.snowyMaterial) = (m.cactus.gameObject.AddComponent<MeshRenderer>(), m.desertMat, m.snowMat);
            // Four cutscene objects start inactive, so the cutscene tests see only what the
            // manager switched on.
            m.cutscenes = Enumerable.Range(0, 4).Select(i => Make("Cutscene" + i)).ToList();
            m.cutscenes.ForEach(c => c.SetActive(false));
            m.worker = Make("Worker").AddComponent<Animator>();
            m.yellowGuy = Make("YellowGuy").AddComponent<Animator>();
            var go = Make("CutsceneManager", typeof(NetworkObject));
            // The manager's GameObject stays inactive while its fields are assigned. Unity delays
            // Awake and OnEnable on an inactive object, so the manager starts with every reference
            // in place.
            go.SetActive(false);
            m.manager = go.AddComponent<VacuityCutsceneManager>();
            var c = m.manager;
            c.cactuses.Add(m.cactus);
            c.desertObjects.Add(m.desert);
            c.snowyObjects.Add(m.snow);
            (c.desertTerrainMat, c.snowyTerrainMat, c.vacuityTerrain) = (m.desertMat, m.snowMat, Make("Terrain").AddComponent<MeshRenderer>());
            (c.sunWithShadows, c.desertSunWithShadowsColor, c.winterSunWithShadowsColor) = (Make("Sun").AddComponent<Light>(), Color.yellow, Color.cyan);
            c.cutsceneDayObjects = m.cutscenes;
            (c.doorWorkerAnimators, c.yellowGuyAnimator, c.knifeObject) = (new[] { m.worker }, m.yellowGuy, m.knife);
            c.bunkerDoor = PlaceBunkerDoor();
            go.SetActive(true);
            // The manager is spawned only after it is activated.
            go.GetComponent<NetworkObject>().Spawn();
            return m;
        }

        private VacuityBunkerDoor PlaceBunkerDoor()
        {
            // The door audio clip is 10 seconds long, yet the door test expects it to have stopped
            // by about 6.4 seconds.
            var door = Place<VacuityBunkerDoor>("BunkerDoor");
            (door.bunkerDoorAnimator, door.bunkerDoorAudio, door.doorButtonLight) = (door.gameObject.AddComponent<Animator>(), door.gameObject.AddComponent<AudioSource>(), door.gameObject.AddComponent<Light>());
            door.bunkerDoorAudio.clip = new AudioClip { length = 10f };
            door.propLiftAnimator = Make("PropLift").AddComponent<Animator>();
            return door;
        }

        /// <summary>
        /// Finds the smallest seed from 1 to 100 whose first System.Random.Next(0, 2) equals the
        /// wanted season. First throws if no seed in that range matches. The season test puts this
        /// value into randomMapSeed to choose the unfixed season.
        /// </summary>
        private static int SeedFor(int season) => Enumerable.Range(1, 100).First(s => new System.Random(s).Next(0, 2) == season);

        /// <summary>
        /// Per the rows, a fixed season always follows fixedWinter and the seed is ignored. An
        /// unfixed season follows the seed: a seed season of 1 gives winter and 0 gives desert.
        /// </summary>
        [Theory]
        [InlineData(false, true, 1, true)]
        [InlineData(false, true, 0, false)]
        [InlineData(true, true, 0, true)]
        [InlineData(true, false, 1, false)]
        public void SeasonIsPickedOnceAllPlayersLoadedAndApplied(bool fixedSeason, bool fixedWinter, int seedSeason, bool winter)
        {
            (Vacuity.fixedSeason, Vacuity.winterMode) = (fixedSeason, fixedWinter);
            GameFixture.Round.Ship.randomMapSeed = SeedFor(seedSeason);
            var m = PlaceMoon();
            // Before the players load, nothing is applied even after 0.2 seconds: both object sets
            // stay active and isWinter stays false.
            FrameClock.Run(0.2f);
            Assert.True(m.desert.activeSelf && m.snow.activeSelf);
            Assert.False(m.manager.isWinter);

            AllPlayersLoaded();
            FrameClock.Run(0.1f);
            Assert.True(GameFixture.Log.Has("Selected season value: " + (winter ? 1 : 0)));
            Assert.Equal(winter, m.manager.isWinter);
            Assert.Same(winter ? m.snowMat : m.desertMat, m.cactus.cactusRenderer.material);
            Assert.Same(winter ? m.snowMat : m.desertMat, m.manager.vacuityTerrain.material);
            Assert.Equal(winter ? "Snow" : "Gravel", m.manager.vacuityTerrain.tag);
            Assert.Equal((!winter, winter, winter), (m.desert.activeSelf, m.snow.activeSelf, m.decals.activeSelf));
            Assert.Equal(winter ? Color.cyan : Color.yellow, m.manager.sunWithShadows.color);

            // Moving the ship afterwards shows that the decals follow its position only in winter.
            m.ship.transform.position = new Vector3(3f, 4f, 5f);
            FrameClock.Step();
            Assert.Equal(winter, m.decals.transform.position == m.ship.transform.position);
        }

        /// <summary>
        /// The saved index picks which cutscene is shown and is stored again plus one, wrapping
        /// after 3. A saved 7 is out of range, so no cutscene turns on and the next value is 0.
        /// Only cutscene 3 triggers openDoor on the worker and sets calledWorker.
        /// </summary>
        [Theory]
        [InlineData(0, 1)]
        [InlineData(2, 3)]
        [InlineData(3, 0)]
        [InlineData(7, 0)]
        public void SavedIndexPicksTheCutsceneAndAdvances(int saved, int next)
        {
            PlayerPrefs.SetInt("Vac_CutsceneIndex", saved);
            var m = PlaceMoon();
            AllPlayersLoaded();
            FrameClock.Run(0.1f);

            Assert.Equal(Enumerable.Range(0, 4).Select(i => i == saved), m.cutscenes.Select(c => c.activeSelf));
            Assert.Equal(next, PlayerPrefs.GetInt("Vac_CutsceneIndex"));
            Assert.Equal(saved == 3, m.worker.triggers.Contains("openDoor"));
            Assert.Equal(saved == 3, m.manager.calledWorker);
        }

        [Fact]
        public void FixedCutsceneLeavesTheSavedIndexAlone()
        {
            (Vacuity.fixedCutsceneToggled, Vacuity.fixedCutsceneIndex) = (true, 1);
            PlayerPrefs.SetInt("Vac_CutsceneIndex", 2);
            var m = PlaceMoon();
            AllPlayersLoaded();
            FrameClock.Run(0.1f);
            Assert.Equal(new[] { false, true, false, false }, m.cutscenes.Select(c => c.activeSelf));
            Assert.Equal(2, PlayerPrefs.GetInt("Vac_CutsceneIndex"));
        }

        [Fact]
        public void BoomboxStartsByItselfAndComesBackOn()
        {
            var boombox = Place<VacuityBoombox>("Boombox");
            (boombox.boomboxAudio, boombox.boomboxUseSound, boombox.boomboxDisableSound) = (boombox.gameObject.AddComponent<AudioSource>(), new AudioClip { name = "use" }, new AudioClip { name = "off" });
            boombox.boomboxAudio.clip = new AudioClip { name = "song", length = 100f };
            var player = Make("Player").AddComponent<Animator>();
            var model = Make("Model").AddComponent<Animator>();
            model.transform.SetParent(boombox.transform, false);
            // boomboxUser is private, so it is set by reflection. The player animator then
            // receives the useBoombox trigger and the vibing flag.
            typeof(VacuityBoombox).GetField("boomboxUser", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(boombox, player);
            PlaceMoon();
            AllPlayersLoaded();
            FrameClock.Run(0.1f);
            // The boombox starts looping on its own once all players have loaded, with no
            // DisableBoombox or use call.
            Assert.True(boombox.boomboxEnabled && boombox.boomboxAudio.isPlaying && boombox.boomboxAudio.loop);
            Assert.True(model.GetBool("play"));

            // Disabling it stops playback and the model's play flag, and plays the off clip.
            boombox.DisableBoombox();
            Assert.False(boombox.boomboxEnabled || boombox.boomboxAudio.isPlaying || model.GetBool("play"));
            Assert.Contains(boombox.boomboxAudio.played, c => c.name == "off");
            // About 5.3 seconds later it is still off, but the user's useBoombox trigger has
            // already fired. By 5.5 seconds it plays again, and a second after that the player is
            // vibing.
            FrameClock.Run(5.3f);
            Assert.False(boombox.boomboxEnabled);
            Assert.Contains("useBoombox", player.triggers);
            FrameClock.Run(0.2f);
            Assert.True(boombox.boomboxEnabled && boombox.boomboxAudio.isPlaying && model.GetBool("play"));
            FrameClock.Run(1f);
            Assert.True(player.GetBool("vibing"));
        }

        [Fact]
        public void ElevatorRidesAfterHalfASecondAndIgnoresCallsWhileMoving()
        {
            GameFixture.Load();
            var lift = Place<VacuityElevator>("Elevator");
            (lift.elevatorAnimator, lift.elevatorAudioLoop) = (lift.gameObject.AddComponent<Animator>(), lift.gameObject.AddComponent<AudioSource>());
            lift.elevatorAudioLoop.clip = new AudioClip { length = 1f };
            lift.elevatorAudioLoop.loop = true;
            lift.gameObject.GetComponent<NetworkObject>().Spawn();

            // CallLift marks the lift as moving at once, but the goDown trigger appears only
            // between 0.4 and 0.6 seconds later.
            lift.CallLift();
            Assert.True(lift.isOnMovement);
            Assert.False(lift.elevatorIsOnUpFloor);
            FrameClock.Run(0.4f);
            Assert.Empty(lift.elevatorAnimator.triggers);
            FrameClock.Run(0.2f);
            Assert.Equal(new[] { "goDown" }, lift.elevatorAnimator.triggers);
            Assert.True(lift.elevatorAudioLoop.isPlaying);
            // This call arrives while the lift is moving. The later trigger list holds only goDown
            // and goUp, so the call left no trace.
            lift.CallLift();
            // After about 14.1 seconds in all, the movement and the loop audio have ended, and the
            // floor flag still says down.
            FrameClock.Run(13.5f);
            Assert.False(lift.isOnMovement || lift.elevatorAudioLoop.isPlaying);
            Assert.False(lift.elevatorIsOnUpFloor);

            // The next call from the lower floor sends the lift up.
            lift.CallLift();
            FrameClock.Run(0.6f);
            Assert.Equal(new[] { "goDown", "goUp" }, lift.elevatorAnimator.triggers);
            Assert.True(lift.goingUp && lift.elevatorIsOnUpFloor);
        }

        [Fact]
        public void BunkerDoorOpensOnceThenThePropLiftStarts()
        {
            GameFixture.Load();
            var door = PlaceBunkerDoor();
            door.OpenDoor();
            // The second OpenDoor adds no trigger, so opening happens at most once. The button
            // light turns off on the first call.
            door.OpenDoor();
            Assert.Equal(new[] { "Open" }, door.bunkerDoorAnimator.triggers);
            Assert.True(door.isOpen && !door.doorButtonLight.enabled);
            // The door audio is playing by 0.4 seconds. The prop lift has not started then, but it
            // has by 6.4 seconds, and by that time the door audio has stopped.
            FrameClock.Run(0.4f);
            Assert.True(door.bunkerDoorAudio.isPlaying);
            Assert.Empty(door.propLiftAnimator.triggers);
            FrameClock.Run(6f);
            Assert.Equal(new[] { "start" }, door.propLiftAnimator.triggers);
            Assert.False(door.bunkerDoorAudio.isPlaying);
        }

        private List<GameObject> PlaceMines(int count, int seed)
        {
            var mines = Enumerable.Range(0, count).Select(i => Make("Landmine" + i)).ToList();
            // The landmine component gets its own copy of the list, so the returned list stays the
            // test's own.
            Place<VacuityMines>("Landmines").landmines = mines.ToList();
            return mines;
        }

        [Theory]
        [InlineData(1)]
        [InlineData(77)]
        [InlineData(4242)]
        public void SeededEightToSeventeenLandminesStayActive(int seed)
        {
            GameFixture.Round.Ship.randomMapSeed = seed;
            var first = PlaceMines(25, seed);
            var second = PlaceMines(25, seed);
            var few = PlaceMines(5, seed);
            // No mine is turned off at 2.9 seconds. The culling has happened by 3.1 seconds.
            FrameClock.Run(2.9f);
            Assert.All(first, m => Assert.True(m.activeSelf));
            FrameClock.Run(0.2f);

            int active = first.Count(m => m.activeSelf);
            Assert.InRange(active, 8, 17);
            Assert.Equal(first.Select(m => m.activeSelf), second.Select(m => m.activeSelf));
            Assert.All(few, m => Assert.True(m.activeSelf));
        }

        [Fact]
        public void RadiationWarnsAndTheYellowGuyFalls()
        {
            var hud = GameFixture.Round.Hud;
            Place<VacuityRadiation>("Radiation").ShowMessage();
            // ShowMessage posts its warning as the latest HUD tip.
            Assert.Equal("WARNING: High radiation level!", hud.tips.Last());

            var m = PlaceMoon();
            // The corpse trigger sets fall on the yellow guy's animator and hides the knife.
            m.manager.TriggerYellowGuyCorpse();
            Assert.Equal(new[] { "fall" }, m.yellowGuy.triggers);
            Assert.False(m.knife.activeSelf);
        }
    }
}
