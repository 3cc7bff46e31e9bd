/*
 * Tests the two-story ship plugin, loaded under the extern alias Ship2, against a hand-built copy
 * of the hangar ship's scene objects. Make places objects at scene paths, creating missing
 * parents, and records each one in `made`. Set changes a config entry and queues the old value in
 * `restore`. xUnit makes a new instance for each test and calls Dispose after it. Dispose runs the
 * restore actions and deactivates the root objects made, so one test's ship and settings don't
 * carry into the next. StartRound invokes the game's private StartOfRound.Start, where the plugin
 * rebuilds the ship.
 */
extern alias Ship2;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using Unity.AI.Navigation;
using UnityEngine;
using Xunit;
using ShipPatches = Ship2::HarmonyPatches;
using Plugin = Ship2::Plugin;
using Setup = Ship2::Setup;
using TwoStoryShipConfig = Ship2::TwoStoryShipConfig;

namespace Tests.TwoStoryShip
{
    public class TwoStoryShipTests : IDisposable
    {
        private const string Ship = "Environment/HangarShip/";
        /// <summary>
        /// Keyed by full scene path. Keys without a '/' are the roots.
        /// </summary>
        private readonly Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();
        private readonly List<Action> restore = new List<Action>();

        public void Dispose()
        {
            foreach (var undo in restore) undo();
            // Deactivating a root also hides everything made under it.
            foreach (var root in made.Where(m => !m.Key.Contains('/')).Select(m => m.Value)) root.SetActive(false);
        }

        private void Set<T>(ConfigEntry<T> entry, T value)
        {
            // The old value is captured before the change, so the queued action puts it back.
            T old = entry.Value;
            restore.Add(() => entry.Value = old);
            entry.Value = value;
        }

        /// <summary>Places an object of the game's scene at its path, as the scene would.</summary>
        private GameObject Make(string path, params Type[] components)
        {
            // An existing object at the path is reused, so repeated calls add components to the
            // same object.
            if (!made.TryGetValue(path, out var go))
            {
                // For a root, cut is -1: the name is the whole path and no parent is set.
                int cut = path.LastIndexOf('/');
                go = new GameObject(path.Substring(cut + 1));
                // Recursion builds the parent chain first, so Make("A/B/C") also creates A and
                // A/B.
                if (cut >= 0) go.transform.SetParent(Make(path.Substring(0, cut)).transform, false);
                made[path] = go;
            }
            foreach (var c in components) go.AddComponent(c);
            return go;
        }

        private void Rendered(string path, params string[] materials) =>
            Make(path, typeof(MeshRenderer)).GetComponent<MeshRenderer>().materials = materials.Select(n => new Material((Shader)null) { name = n }).ToArray();

        private void BuildShip()
        {
            // Reading Round first makes sure the game fixture is loaded.
            _ = GameFixture.Round;
            Rendered(Ship + "ShipInside", "Base", "Wall", "Floor");
            Rendered(Ship + "CatwalkShip", "Catwalk");
            Rendered(Ship + "ShipRailPosts", "Posts");
            Make(Ship + "LeavingShip (1)");
            foreach (var light in new[] { "Area Light (3)", "Area Light (4)", "Area Light (7)", "HangingLamp (2)", "HangingLamp (3)" })
                Make(Ship + "ShipElectricLights/" + light, typeof(Light)).GetComponent<Light>().useColorTemperature = true;
        }

        /// <summary>The round starts: the game's StartOfRound.Start, then some frames.</summary>
        private static void StartRound()
        {
            // Start is not public, so it is found and invoked by reflection.
            typeof(StartOfRound).GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(GameFixture.Round.Ship, null);
            FrameClock.Run(0.1f);
        }

        private static string[] Materials(string path) => GameObject.Find(path).GetComponent<MeshRenderer>().materials.Select(m => m.name).ToArray();

        [Fact]
        public void ConfigIsWrittenAndReadBackAndTheBundleLoads()
        {
            GameFixture.Load();
            string path = GameFixture.ConfigPath("LorrolorDorritro.2StoryShip");
            var lines = File.ReadAllLines(path);
            // The file must have exactly one section header and 13 settings.
            Assert.Equal("[Ship Setup]", lines.Single(l => l.StartsWith("[")));
            Assert.Equal(13, lines.Count(l => l.Contains(" = ")));

            // Setting the current value only queues a restore of the value overwritten by the
            // reload below.
            Set(TwoStoryShipConfig.colorLights, TwoStoryShipConfig.colorLights.Value);
            File.WriteAllLines(path, lines.Select(l => l.StartsWith("Light Colors =") ? "Light Colors = #00ff00" : l));
            // Reloading reads the edited file back into the bound entry.
            Chainloader.PluginInfos["LorrolorDorritro.2StoryShip"].Instance.Config.Reload();
            Assert.Equal("#00ff00", TwoStoryShipConfig.colorLights.Value);

            Assert.NotNull(Plugin.bundle);
            Assert.True(GameFixture.Log.Has("2-Story Ship Mod loading wowow"));
        }

        [Theory]
        [InlineData(false, false, false)]
        [InlineData(true, true, true)]
        [InlineData(false, false, true)]
        public void ShipInteriorIsRebuiltWhenTheRoundStarts(bool wider, bool porch, bool fancyThirdFloor)
        {
            BuildShip();
            // Placing FloorBoth makes the plugin build the wider ship.
            if (wider) Make(Ship + "FloorBoth");
            Set(TwoStoryShipConfig.porch0On, porch);
            Set(TwoStoryShipConfig.fancyShip, fancyThirdFloor);
            Set(TwoStoryShipConfig.floor3, fancyThirdFloor);
            Set(TwoStoryShipConfig.rightWindowOn, false);
            StartRound();

            var ship = GameObject.Find(Ship + "LorrolorShip");
            Assert.NotNull(ship);
            Assert.Equal(wider, ShipPatches.enabledWiderShip);
            Assert.Equal(porch, GameObject.Find("LorrolorShip/Catwalk1/Catwalk") != null);
            Assert.False(made[Ship + "CatwalkShip"].activeSelf);
            Assert.False(made[Ship + "ShipInside"].activeSelf);
            // The LeavingShip object is moved to z 11.3 for the wider ship and 8.3 otherwise.
            Assert.Equal(wider ? 11.3f : 8.3f, made[Ship + "LeavingShip (1)"].transform.localPosition.z, 3);
            Assert.Same(ship.transform.Find("ShipBounds").GetComponent<BoxCollider>(), StartOfRound.Instance.shipBounds);

            string wall = fancyThirdFloor ? "FancyWall" : "Wall";
            Assert.Equal(new[] { "Base", wall, "Glass", "Glass" }, Materials("LorrolorShip/Wall0"));
            Assert.Equal(new[] { "Base", wall, "Base", wall }, Materials("LorrolorShip/Wall1"));
            Assert.Equal(fancyThirdFloor, GameObject.Find(Ship + "LorrolorShipFloor2") != null);
            Assert.Equal(fancyThirdFloor ? "Wood" : "Untagged", GameObject.Find("LorrolorShip/Detail").tag);
            // The remaining checks apply only to the fancy third floor.
            if (!fancyThirdFloor) return;
            Assert.Equal(wider ? "ShipFancyWider0NoClip" : "ShipFancy0NoClip", GameObject.Find("LorrolorShip/Detail").GetComponent<MeshFilter>().sharedMesh.name);
            // The wide third floor's detail mesh is not put on the narrow one.
            Assert.Equal(wider, GameObject.Find("LorrolorShipFloor2/Detail").GetComponent<MeshFilter>().sharedMesh?.name == "ShipFancyWider0NoClip1");
            Assert.Equal(new[] { "Base", "FancyWall", "Glass", "Glass" }, Materials("LorrolorShipFloor2/Wall0"));
        }

        [Theory]
        [InlineData("#ff0000", true)]
        [InlineData("#ffffff", false)]
        public void LightColorTintsEveryShipLight(string color, bool tinted)
        {
            BuildShip();
            Set(TwoStoryShipConfig.colorLights, color);
            StartRound();

            var lights = made[Ship + "ShipElectricLights"].GetComponentsInChildren<Light>();
            // The plugin adds its own light, named 2StoryLight0, among the ship lights.
            Assert.Contains(lights, l => l.name == "2StoryLight0");
            Assert.All(lights, l => Assert.Equal(tinted ? Color.red : Color.white, l.color));
            // Color temperature is turned off only when the lights are tinted.
            Assert.All(lights, l => Assert.Equal(!tinted, l.useColorTemperature));
        }

        [Fact]
        public void WindowModWindowsAreAdopted()
        {
            BuildShip();
            // Three window objects as another mod would place them. The plugin must adopt them
            // into its ship.
            for (int i = 1; i <= 3; i++) Rendered(Ship + "Window" + i, "ModGlass");
            StartRound();

            Assert.True(ShipPatches.enabledShipWindow);
            foreach (var window in new[] { "Window1", "Window2", "Window3", "2StoryWindow0", "2StoryWindow1", "2StoryWindow2" })
                Assert.NotNull(GameObject.Find("LorrolorShip/" + window));
            Assert.Equal(new[] { "Base", "Wall", "Invis", "Invis" }, Materials("LorrolorShip/Wall2"));
            Assert.Equal("Invis", Materials("LorrolorShip/Detail")[4]);
            Assert.False(made[Ship + "ShipInside"].activeSelf);
        }

        [Theory]
        [InlineData(true, "Beta", true)]
        [InlineData(true, "44 Atlantica", false)]
        [InlineData(false, "220 Assurance", true)]
        [InlineData(false, "Beta", false)]
        public void ShipNavmeshIsSwappedOnMoonsAsTheSettingsSay(bool regenerate, string moon, bool rebuilt)
        {
            const string stock = "Environment/NavMeshColliders/PlayerShipNavmesh";
            var round = GameFixture.Round;
            var surface = Make("Environment", typeof(NavMeshSurface)).GetComponent<NavMeshSurface>();
            // Cubes 6 to 12 are made, and only cubes 9 and 10 get a NavMeshModifier.
            for (int i = 6; i <= 12; i++) Make(stock + $"/Cube ({i})", i == 9 || i == 10 ? new[] { typeof(NavMeshModifier) } : new Type[0]);
            Set(TwoStoryShipConfig.regenNav, regenerate);
            var level = ScriptableObject.CreateInstance<SelectableLevel>();
            level.PlanetName = moon;
            var (current, seed) = (round.Rounds.currentLevel, round.Ship.randomMapSeed);
            // The level and seed are put back after the test, since LoadNewLevel changes them.
            restore.Add(() => { round.Rounds.currentLevel = round.Ship.currentLevel = current; round.Ship.randomMapSeed = seed; });
            round.Rounds.LoadNewLevel(round.Seed, level);
            // The level is loaded twice, the second time as a copy of the same level.
            round.Rounds.LoadNewLevel(round.Seed, UnityEngine.Object.Instantiate(level));

            var swapped = made["Environment/NavMeshColliders"].transform.Cast<Transform>().Single(t => t.name.StartsWith("ShipNav"));
            // The swapped copy holds the cubes without a modifier. Ordinal order puts "Cube (11)"
            // before "Cube (6)".
            Assert.Equal(new[] { "Cube (11)", "Cube (12)", "Cube (6)", "Cube (7)", "Cube (8)" }, swapped.Cast<Transform>().Select(t => t.name).Where(n => n.StartsWith("Cube")).OrderBy(n => n));
            Assert.All(made[stock].transform.Cast<Transform>(), t => Assert.False(t.gameObject.activeSelf));
            // The surface is built twice when rebuilt, once for each load, and never otherwise.
            Assert.Equal(rebuilt ? 2 : 0, surface.buildCount);
        }
    }
}
