/*
 * Tests the moon plugin inside a simulated round: its config file, the flag that marks the ship as
 * being on this moon, how bees, knives and named enemies are dressed, gift spawners and coal,
 * level props, balloon stands and the weather event. All test instances share one lazily built
 * SelectableLevel, registered through the level loader, and one inactive container that holds the
 * prefabs the tests build. Each instance keeps a list of the objects it placed and a list of undo
 * actions. Dispose makes the ship leave, runs the undo actions in the order they were added, then
 * deactivates the placed objects. Land saves the current level, id and seed before loading, so
 * that later tests start from the same round.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AntlerShed.SkinRegistry;
using BepInEx.Configuration;
using Bozoros;
using Bozoros.Behaviours;
using LethalLevelLoader;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AI;
using WeatherRegistry.Patches;
using Xunit;
using BozorosPlugin = Bozoros.Plugin;

namespace Tests.BozorosPart
{
    /// <summary>
    /// Runs one test per instance, so the placed and restore lists are fresh for each test, while
    /// moon and prefabs are static and outlive every instance.
    /// </summary>
    public class BozorosTests : IDisposable
    {
        /// <summary>
        /// Built once by the Moon getter and kept for the whole process, so changes a test makes to
        /// it, such as its scrap list or weather, stay on it afterwards.
        /// </summary>
        private static SelectableLevel moon;
        /// <summary>
        /// Stays inactive, so components on prefabs built under it do not start. Copies made from
        /// them with Instantiate are root objects and so do start.
        /// </summary>
        private static GameObject prefabs;
        /// <summary>
        /// Dispose only deactivates these objects; it does not destroy them.
        /// </summary>
        private readonly List<GameObject> placed = new List<GameObject>();
        /// <summary>
        /// Undo actions, run in Dispose in the order they were added, after the ship has left.
        /// </summary>
        private readonly List<Action> restore = new List<Action>();

        /// <summary>The moon's content, loaded once as the level loader loads a mod's bundle.</summary>
        private static SelectableLevel Moon
        {
            get
            {
                // Every call after the first returns the cached level, so the loader registration
                // below happens only once.
                if (moon != null) return moon;
                // Read only for its side effects, so the shared round exists before the level is
                // built and registered.
                _ = GameFixture.Round;
                moon = ScriptableObject.CreateInstance<SelectableLevel>();
                moon.PlanetName = "Bozoros";
                var level = new ExtendedLevel { SelectableLevel = moon };
                // Registers the level the same way the loader registers a mod's content. The mod
                // name here matches the one in the config file name read by the config test.
                AssetBundleLoader.LoadExtendedMod(new ExtendedMod { AuthorName = "PelbeRex", ModName = "Bozoros", ExtendedLevels = { level } });
                prefabs = new GameObject("Prefabs");
                // Deactivated before any prefab is added under it, so no prefab component starts
                // while it is built.
                prefabs.SetActive(false);
                return moon;
            }
        }

        public void Dispose()
        {
            // The ship leaves before the undo actions run, so the plugin's own cleanup on leaving
            // happens while the test's changes are still in place.
            GameFixture.Round.Ship.ShipHasLeft();
            foreach (var undo in restore) undo();
            // Unity's overloaded bool check skips objects that have already been destroyed, such
            // as gifts removed by an undo action.
            foreach (var go in placed) if (go) go.SetActive(false);
        }

        /// <summary>
        /// Sets a config entry for one test only. The old value is captured first and written back
        /// in Dispose.
        /// </summary>
        private void Set<T>(ConfigEntry<T> entry, T value)
        {
            T old = entry.Value;
            // The closure holds the captured value, so undo puts back the value from before this
            // call even if the entry changes again later.
            restore.Add(() => entry.Value = old);
            entry.Value = value;
        }

        /// <summary>Makes the object at a path under root, with the components given.</summary>
        private static GameObject Make(GameObject root, string path, params Type[] components)
        {
            // Walks the slash-separated path one segment at a time and reuses any child that
            // already exists. For example, "Firework/Sparks" finds the Firework made earlier and
            // adds Sparks under it.
            var t = root.transform;
            foreach (var part in path.Split('/'))
            {
                var next = t.Find(part);
                // SetParent with false keeps the new child's local transform at identity, so every
                // object made here sits at its parent's origin.
                if (next == null) { next = new GameObject(part).transform; next.SetParent(t, false); }
                t = next;
            }
            // Components go only on the last segment. Calling Make twice with the same path adds
            // the components to that object a second time.
            foreach (var c in components) t.gameObject.AddComponent(c);
            return t.gameObject;
        }

        private static GameObject Prefab(string name, params Type[] components)
        {
            // Touches Moon so the prefabs container exists before anything is built under it.
            _ = Moon;
            // The GUID suffix gives each build a unique path, so Make never reuses an earlier
            // prefab that has the same name. The prefab is then renamed to the plain name.
            var go = Make(prefabs, name + Guid.NewGuid().ToString("N"), components);
            go.name = name;
            return go;
        }

        /// <summary>
        /// Links both ways: the type points to the prefab, and the prefab's EnemyAI points back to
        /// the type. The prefab must carry an EnemyAI, or GetComponent returns null and the last
        /// assignment throws.
        /// </summary>
        private static EnemyType Enemy(string name, GameObject prefab)
        {
            var type = ScriptableObject.CreateInstance<EnemyType>();
            type.enemyName = name;
            type.enemyPrefab = prefab;
            prefab.GetComponent<EnemyAI>().enemyType = type;
            return type;
        }

        /// <summary>
        /// Both value bounds default to 0, so items made without them carry no value range.
        /// </summary>
        private static Item ItemOf(string name, GameObject prefab, int min = 0, int max = 0)
        {
            var item = ScriptableObject.CreateInstance<Item>();
            item.itemName = name;
            item.spawnPrefab = prefab;
            item.minValue = min;
            item.maxValue = max;
            return item;
        }

        /// <summary>
        /// Records the object for deactivation in Dispose and passes it through, so calls can be
        /// chained.
        /// </summary>
        private GameObject Place(GameObject go) { placed.Add(go); return go; }

        /// <summary>
        /// Builds a gift spawner over the given spots with two gift materials, a coal mesh and
        /// material, and a coal chance of 0.2. It is called before Land in each test, so the
        /// spawner is in the scene when the level generates.
        /// </summary>
        private GiftSpawner PlaceGiftSpawner(params Vector3[] spots)
        {
            var go = new GameObject("GiftSpawner", typeof(NetworkObject));
            // Kept inactive until every field below is filled, so the spawner's components start
            // only after their lists and materials are set.
            go.SetActive(false);
            var spawner = go.AddComponent<GiftSpawner>();
            // Each spot is its own placed object, at the given world position.
            foreach (var spot in spots) spawner.spawnLocations.Add(Place(new GameObject("Spot") { transform = { position = spot } }).transform);
            spawner.giftMaterials.AddRange(new[] { new Material((Shader)null) { name = "Red" }, new Material((Shader)null) { name = "Green" } });
            spawner.coalMesh = new Mesh { name = "Coal" };
            spawner.coalMaterial = new Material((Shader)null) { name = "CoalMat" };
            spawner.chanceForCoal = 0.2f;
            go.SetActive(true);
            Place(go);
            // Removes every GiftBoxItem under the map props container, not only the gifts from
            // this spawner, so no gifts carry over into the next test.
            restore.Add(() => { foreach (var gift in GameFixture.Round.Rounds.mapPropsContainer.GetComponentsInChildren<GiftBoxItem>()) UnityEngine.Object.DestroyImmediate(gift.gameObject); });
            return spawner;
        }

        /// <summary>The ship lands on the moon: the level loads and generates, as the round does.</summary>
        private void Land(SelectableLevel level = null)
        {
            // Saves the current level, level id and map seed. The undo writes the saved level back
            // to both the round's and the ship's current level.
            var round = GameFixture.Round;
            var (current, id, seed) = (round.Rounds.currentLevel, round.Ship.currentLevelID, round.Ship.randomMapSeed);
            restore.Add(() => { round.Rounds.currentLevel = round.Ship.currentLevel = current; round.Ship.currentLevelID = id; round.Ship.randomMapSeed = seed; });
            // A null level means this moon, which also builds it on first use.
            round.Rounds.LoadNewLevel(round.Seed, level ?? Moon);
            // Generation is finished right after loading, in the same order the round uses.
            round.Rounds.FinishGeneratingLevel();
        }

        private static GameObject Spawn(EnemyType type, Vector3 at)
        {
            // The spawn returns a network reference, and TryGet resolves it to the spawned
            // NetworkObject. If it does not resolve, spawned is null and the next line throws.
            GameFixture.Round.Rounds.SpawnEnemyGameObject(at, 0f, -1, type).TryGet(out var spawned);
            return spawned.gameObject;
        }

        /// <summary>
        /// Picks the child by its index, which follows the order Make created the children. For
        /// example, the knife gets Model (index 0) and then ScanNode (index 1), so its scan node is
        /// Scan(knifeCopy, 1).
        /// </summary>
        private static ScanNodeProperties Scan(GameObject go, int child) => go.transform.GetChild(child).GetComponent<ScanNodeProperties>();

        [Fact]
        public void ConfigHasItsEntriesWithDefaultsAndDropsOrphans()
        {
            // Loads the plugins first, so the log line and the config file on disk exist before
            // they are read.
            GameFixture.Load();
            Assert.True(GameFixture.Log.Has("'BozorosPlugin' loaded!"));
            var lines = File.ReadAllLines(GameFixture.ConfigPath("PelbeRex.Bozoros"));
            // Each entry is written as "Key = value", so counting such lines counts the entries in
            // the file: 13.
            Assert.Equal(13, lines.Count(l => l.Contains(" = ")));
            Assert.Contains("AnnouncerVolume = 2", lines);
            Assert.Contains("BalloonPrice = 15", lines);

            string path = Path.Combine(GameFixture.GameDir, "bozoros-orphans.cfg");
            // The file holds an entry in a section the plugin does not define, plus a BalloonPrice
            // that is not the default.
            File.WriteAllLines(path, new[] { "[Old]", "Gone = 1", "[Mechanics]", "BalloonPrice = 40" });
            // The second argument is false, so the file is not saved the moment it is opened.
            // Binding the plugin's entries reads the existing values.
            var settings = new Bozoros.Config(new ConfigFile(path, false));
            Assert.Equal(40, settings.BALLOON_PRICE.Value);
            // After binding, no line starts with "Gone", so the unknown entry has been dropped
            // from the rewritten file.
            Assert.DoesNotContain(File.ReadAllLines(path), l => l.StartsWith("Gone"));
        }

        [Fact]
        public void MoonFlagIsSetOnThisMoonAndClearedWithTheAmbienceWhenTheShipLeaves()
        {
            // Landing on another of the ship's levels must leave the flag false, so the flag
            // depends on which moon is loaded and not just on landing.
            Land(GameFixture.Round.Ship.levels[2]);
            Assert.False(BozorosPlugin.OnBozoros);
            Land();
            Assert.True(BozorosPlugin.OnBozoros);

            // An ambience is set first, so clearing it when the ship leaves can be checked.
            SoundManager.Instance.currentLevelAmbience = ScriptableObject.CreateInstance<LevelAmbienceLibrary>();
            GameFixture.Round.Ship.ShipHasLeft();
            Assert.False(BozorosPlugin.OnBozoros);
            Assert.Null(SoundManager.Instance.currentLevelAmbience);
        }

        [Fact]
        public void OnThisMoonBeesAndKnivesAreDressedAndTheSwarmMovesToANestSpot()
        {
            // These two spots feed both the gift spawner and the swarm's nest spots checked below.
            var spots = new[] { new Vector3(50, 0, 0), new Vector3(0, 0, 80) };
            PlaceGiftSpawner(spots);
            Land();

            // Each prefab gets a ScanNode child at index 0, which is the node the plugin renames.
            var butlerBees = Prefab("ButlerBees", typeof(NetworkObject), typeof(ButlerBeesEnemyAI));
            Make(butlerBees, "ScanNode", typeof(ScanNodeProperties));
            var hive = Prefab("Hive", typeof(NetworkObject), typeof(GrabbableObject));
            Make(hive, "ScanNode", typeof(ScanNodeProperties));
            var bees = Prefab("Bees", typeof(NetworkObject), typeof(NavMeshAgent), typeof(RedLocustBees));
            bees.GetComponent<RedLocustBees>().hivePrefab = hive;
            Make(bees, "ScanNode", typeof(ScanNodeProperties));
            // The knife needs a MeshFilter and MeshRenderer so the swapped mesh and material can
            // be read. Model comes before ScanNode, so the scan node is child 1.
            var knife = Prefab("Knife", typeof(NetworkObject), typeof(MeshFilter), typeof(MeshRenderer), typeof(KnifeItem));
            knife.GetComponent<KnifeItem>().itemProperties = ItemOf("Kitchen knife", knife);
            Make(knife, "Model");
            Make(knife, "ScanNode", typeof(ScanNodeProperties));

            var spawnedButlerBees = Place(Spawn(Enemy("ButlerBees", butlerBees), Vector3.zero));
            var swarm = Place(Spawn(Enemy("RedLocustBees", bees), Vector3.zero));
            // The knife is copied straight from its prefab rather than spawned, so it is dressed
            // from its own startup and not from an enemy spawn.
            var knifeCopy = Place(UnityEngine.Object.Instantiate(knife, Vector3.zero, Quaternion.identity));
            // One frame lets the plugin dress the new objects and move the swarm.
            FrameClock.Step();

            Assert.Equal("Grinch Particles", Scan(spawnedButlerBees, 0).headerText);
            Assert.Equal("Kernel Guardians", Scan(swarm, 0).headerText);
            var swarmHive = swarm.GetComponent<RedLocustBees>().hive;
            // The hive is made by the swarm itself, so it is placed here to be deactivated at the
            // end.
            Place(swarmHive.gameObject);
            Assert.Equal("...Popcorn?", Scan(swarmHive.gameObject, 0).headerText);
            // The swarm ends on one of the spawner's spots, and its hive sits at the same
            // position.
            Assert.Contains(swarm.transform.position, spots);
            Assert.Equal(swarm.transform.position, swarmHive.transform.position);
            Assert.Equal("Xmas_CandyCane_Knife", knifeCopy.GetComponent<MeshFilter>().sharedMesh.name);
            Assert.Equal("Motif3Mat", knifeCopy.GetComponent<MeshRenderer>().material.name);
            Assert.Equal("Candy cane", Scan(knifeCopy, 1).headerText);

            // A second swarm must take the other spot. Sorting both lists by x lines up (0,0,80)
            // and (50,0,0), so the two swarms sit on different spots, one on each.
            var secondSwarm = Place(Spawn(Enemy("RedLocustBees", bees), Vector3.zero));
            FrameClock.Step();
            Place(secondSwarm.GetComponent<RedLocustBees>().hive.gameObject);
            Assert.Equal(spots.OrderBy(s => s.x), new[] { swarm, secondSwarm }.Select(s => s.transform.position).OrderBy(s => s.x));
        }

        /// <summary>The game's gift box and plastic cup, from the game's item list.</summary>
        private static (GameObject gift, GameObject cup) GameItems()
        {
            // Single throws unless exactly one item matches, so each lookup needs the item list to
            // hold exactly one match.
            var items = GameFixture.Round.Ship.allItemsList.itemsList;
            return (items.Single(i => i.itemId == 152767).spawnPrefab, items.Single(i => i.itemName == "Plastic cup").spawnPrefab);
        }

        /// <summary>
        /// The two cases are value 1, which opens into coal, and value 2, which opens into an
        /// ordinary cup.
        /// </summary>
        [Theory]
        [InlineData(1, true)]
        [InlineData(2, false)]
        public void AGiftWorthOneOpensIntoCoal(int value, bool coal)
        {
            var (giftPrefab, cup) = GameItems();
            PlaceGiftSpawner();
            Land();
            var gift = Place(UnityEngine.Object.Instantiate(giftPrefab)).GetComponent<GiftBoxItem>();
            // The gift is spawned on the network so its server RPC can run, then its contents are
            // set by hand before opening.
            gift.GetComponent<NetworkObject>().Spawn();
            gift.objectInPresent = cup;
            gift.objectInPresentValue = value;
            gift.OpenGiftBoxServerRpc();
            // A tenth of a second lets the opening finish and the present appear.
            FrameClock.Run(0.1f);

            // Takes the last cup copy found, which the test treats as the one this gift just made.
            var present = Place(UnityEngine.Object.FindObjectsOfType<GrabbableObject>().Last(g => g.name == "Plastic cup(Clone)").gameObject);
            Assert.Equal(value, present.GetComponent<GrabbableObject>().scrapValue);
            // A present that is not coal keeps an empty scan header.
            Assert.Equal(coal ? "Coal" : "", Scan(present, 0).headerText);
            // The null-conditional lets a missing mesh or material count as not coal rather than
            // throw.
            Assert.Equal(coal, present.GetComponent<MeshFilter>().sharedMesh?.name == "Coal");
            Assert.Equal(coal, present.GetComponent<MeshRenderer>().sharedMaterial?.name == "CoalMat");
        }

        [Fact]
        public void GiftSpawnerFillsItsSpotsWithSantasGifts()
        {
            var (giftPrefab, cup) = GameItems();
            // A scrap item worth 10 to 50, so gifts that are not coal can be told apart by the
            // item they hold.
            var scrap = ItemOf("Bozo", Prefab("Bozo", typeof(NetworkObject), typeof(GrabbableObject)), 10, 50);
            // Replaces the moon's scrap list so this item is the only scrap a gift can hold. The
            // list stays on the shared moon after this test.
            Moon.spawnableScrap = new List<SpawnableItemWithRarity> { new SpawnableItemWithRarity { spawnableItem = scrap, rarity = 1 } };
            // Twelve spots, 3 apart along x at z 40: (0,0,40), (3,0,40) … (33,0,40).
            var spots = Enumerable.Range(0, 12).Select(i => new Vector3(i * 3, 0, 40)).ToArray();
            var spawner = PlaceGiftSpawner(spots);
            // The spawner is still disabled before landing and is enabled only after the level
            // loads.
            Assert.False(spawner.enabled);
            Land();
            FrameClock.Run(0.1f);

            Assert.True(spawner.enabled);
            // Keeps only the gifts on this spawner's spots, so gifts from other spawners in the
            // props container are not counted.
            var gifts = GameFixture.Round.Rounds.mapPropsContainer.GetComponentsInChildren<GiftBoxItem>().Where(g => spots.Contains(g.transform.position)).ToList();
            foreach (var g in gifts) Place(g.gameObject);
            Assert.Equal(spots.Length, gifts.Count);
            Assert.All(gifts, g =>
            {
                Assert.Contains(g.GetComponent<MeshRenderer>().sharedMaterial.name, new[] { "Red", "Green" });
                Assert.Equal("Gift from Santa", Scan(g.gameObject, 0).headerText);
                    // A value of 1 means coal in a cup. Any other value holds the scrap item, with
                    // a value from 35 to 84, which is not the item's own range of 10 to 50.
                    if (g.objectInPresentValue == 1) Assert.Same(cup, g.objectInPresent);
                else { Assert.Same(scrap, g.objectInPresentItem); Assert.InRange(g.objectInPresentValue, 35, 84); }
            });
            // All twelve gifts together must include at least one coal gift and at least one other
            // gift.
            Assert.Contains(gifts, g => g.objectInPresentValue == 1);
            Assert.Contains(gifts, g => g.objectInPresentValue != 1);
        }

        [Fact]
        public void LevelPropsTakeTheConfig()
        {
            GameFixture.Load();
            var s = BozorosPlugin.Settings;
            // Every setting is changed through Set, so Dispose puts it back.
            Set(s.STREAMER_FRIENDLY, false);
            Set(s.FIREWORK_MUSIC_VOLUME, 0.5f);
            Set(s.FIREWORK_PARTICLES, 0.5f);
            Set(s.CONFETTI_PARTICLES, 0f);
            Set(s.BALLOON_PRICE, 30);
            Set(s.MODIFY_SHIP_NODE, true);

            var go = Place(new GameObject("LevelProps"));
            // The props object is built inactive and filled in, so the settings apply when it is
            // activated below.
            go.SetActive(false);
            var props = go.AddComponent<ChangeSettings>();
            props.fireworkMusicCopyrighted = new AudioClip { name = "Copyrighted" };
            props.fireworkMusicVolume.Add(Make(go, "Music", typeof(AudioSource)).GetComponent<AudioSource>());
            var firework = Make(go, "Firework", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            // Sparks is a child of Firework, and only Firework is in the list. The assertions show
            // that child systems are changed through their parent.
            var sparks = Make(go, "Firework/Sparks", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            // A burst of 30, which becomes 15 under the particle setting of 0.5.
            sparks.emission.SetBursts(new[] { new ParticleSystem.Burst(0f, (short)30) });
            props.fireworkParticles.Add(firework);
            props.confettiParticles.Add(Make(go, "Confetti", typeof(ParticleSystem)).GetComponent<ParticleSystem>());
            var stand = Make(go, "Stand", typeof(InteractPurchasable)).GetComponent<InteractPurchasable>();
            // The PRICE token inside the brackets is replaced by the price, which gives "Balloon:
            // [30]".
            stand.hoverTip = "Balloon: [PRICE]";
            props.balloonStands.Add(stand);
            props.shipScanNode = Make(go, "Ship", typeof(ScanNodeProperties)).GetComponent<ScanNodeProperties>();
            go.SetActive(true);

            Assert.Equal("Copyrighted", props.fireworkMusicVolume[0].clip.name);
            // The music setting is 0.5, and the asserted source volume is 0.075.
            Assert.Equal(0.075f, props.fireworkMusicVolume[0].volume, 4);
            Assert.Equal(5f, firework.emission.rateOverTimeMultiplier);
            Assert.Equal(5f, sparks.emission.rateOverTimeMultiplier);
            Assert.Equal(500, sparks.main.maxParticles);
            Assert.Equal(15, sparks.emission.GetBurst(0).maxCount);
            // A confetti setting of 0 turns the confetti emission off.
            Assert.Equal(0f, props.confettiParticles[0].emission.rateOverTimeMultiplier);
            Assert.Equal(30, stand.price);
            Assert.Equal("Balloon: [30]", stand.hoverTip);
            Assert.Equal("Clown Car", props.shipScanNode.headerText);
        }

        /// <summary>
        /// Price 30 charges once even though the stand is used twice. Price -1 charges nothing and
        /// fires no purchase.
        /// </summary>
        [Theory]
        [InlineData(30, 30)]
        [InlineData(-1, 0)]
        public void ABalloonStandIsBoughtOnceAndNotAtPriceMinusOne(int price, int paid)
        {
            var terminal = GameFixture.Round.Terminal;
            var stand = Place(new GameObject("Stand")).AddComponent<InteractPurchasable>();
            stand.price = price;
            int bought = 0;
            stand.onPurchase.AddListener(() => bought++);
            // One frame lets the new stand start before it is used.
            FrameClock.Step();
            // Credits are set to 100 and the same number is kept for the final check.
            int credits = terminal.groupCredits = 100;
            stand.Interact();
            stand.Interact();
            Assert.Equal(credits - paid, terminal.groupCredits);
            Assert.Equal(paid > 0 ? 1 : 0, bought);
        }

        [Fact]
        public void SkinsAreRegisteredAndDressTheEnemiesTheyName()
        {
            // Collects this mod's skins, keyed by enemy id, with their default moon tags joined by
            // commas. ToDictionary throws if one enemy has two such skins.
            var tags = EnemySkinRegistry.Skins.Where(s => s.skin.Id.StartsWith("PelbeRex.Bozoros."))
                .ToDictionary(s => s.skin.EnemyId, s => string.Join(",", s.config.DefaultEntries.Select(e => e.MoonId)));
            Assert.Equal("Circus,Fun", tags["LethalCompany.SporeLizard"]);
            Assert.Equal("Circus,Fun", tags["LethalCompany.ForestKeeper"]);
            Assert.Equal("Jolly,Fun", tags["LethalCompany.Butler"]);
            Land();

            // Each prefab is built with the child paths the skins look up. The puffer gets
            // Collision before ScanNode, so its scan node is child 1.
            var puffer = Prefab("Puffer", typeof(NetworkObject), typeof(EnemyAI));
            Make(puffer, "Collision");
            Make(puffer, "ScanNode", typeof(ScanNodeProperties));
            Make(puffer, "PufferModel/BezierCurve", typeof(SkinnedMeshRenderer));
            var giant = Prefab("ForestGiant", typeof(NetworkObject), typeof(EnemyAI));
            Make(giant, "Collision");
            Make(giant, "ScanNode", typeof(ScanNodeProperties));
            for (int i = 0; i < 3; i++) Make(giant, $"FGiantModelContainer/Body{i}", typeof(SkinnedMeshRenderer));
            Make(giant, "FGiantModelContainer/AnimContainer/metarig/spine/spine.003");
            // The butler has no Collision child, so its scan node is found by name below and not
            // by index.
            var butler = Prefab("Butler", typeof(NetworkObject), typeof(EnemyAI));
            Make(butler, "ScanNode", typeof(ScanNodeProperties));
            for (int i = 0; i < 3; i++) Make(butler, $"MeshContainer/Body{i}", typeof(SkinnedMeshRenderer));
            Make(butler, "MeshContainer/Rig 1/Arms/RightArm/upperRightArmContainer/upper_arm.R_target/Knife", typeof(MeshFilter), typeof(MeshRenderer));
            Make(butler, "MeshContainer/metarig/spine/spine.001/NeckContainer/spine.004/face");
            Make(butler, "MeshContainer/metarig/spine/Broom");

            var p = Place(Spawn(Enemy("Puffer", puffer), Vector3.zero));
            // The header is one of the comma-separated names in the config, and the sub text is
            // fixed.
            Assert.Contains(Scan(p, 1).headerText, BozorosPlugin.Settings.GOOFY_PUFFER_NAMES.Value.Split(','));
            Assert.Equal("Goofy Puffer", Scan(p, 1).subText);
            Assert.Equal("GoofyPufferMat", p.transform.Find("PufferModel/BezierCurve").GetComponent<SkinnedMeshRenderer>().material.name);

            var g = Place(Spawn(Enemy("ForestGiant", giant), Vector3.zero));
            Assert.Contains(Scan(g, 1).headerText, BozorosPlugin.Settings.CLOWN_GIANT_NAMES.Value.Split(','));
            Assert.All(g.transform.Find("FGiantModelContainer").GetComponentsInChildren<SkinnedMeshRenderer>(), r => Assert.Equal("ClownGiantMat", r.material.name));
            var spine = g.transform.Find("FGiantModelContainer/AnimContainer/metarig/spine/spine.003");
            // The hair and nose are copies placed under spine.003.
            Assert.NotNull(spine.Find("ClownHair(Clone)"));
            Assert.NotNull(spine.Find("ClownNose(Clone)"));

            var b = Place(Spawn(Enemy("Butler", butler), Vector3.zero));
            Assert.Contains(b.transform.Find("ScanNode").GetComponent<ScanNodeProperties>().headerText, BozorosPlugin.Settings.SANTA_BUTLER_NAMES.Value.Split(','));
            var mesh = b.transform.Find("MeshContainer");
            Assert.Equal("Xmas_SantaMat", mesh.Find("Body0").GetComponent<SkinnedMeshRenderer>().material.name);
            Assert.Equal("Xmas_CandyCane_Knife", mesh.Find("Rig 1/Arms/RightArm/upperRightArmContainer/upper_arm.R_target/Knife").GetComponent<MeshFilter>().sharedMesh.name);
            Assert.NotNull(mesh.Find("metarig/spine/spine.001/NeckContainer/spine.004/face/Xmas_SantaHat(Clone)"));
            // The broom stays in place but is deactivated.
            Assert.False(mesh.Find("metarig/spine/Broom").gameObject.activeSelf);
        }

        [Fact]
        public void ASunAnimatorOverrideRaisesTheWeatherEvent()
        {
            int raised = 0;
            Action count = () => raised++;
            // The event is found by name through reflection on the plugin's assembly. It is
            // static, so handlers are added and removed with a null target.
            var weatherEvent = typeof(BozorosPlugin).Assembly.GetType("Bozoros.Compatibility.WeatherRegistryCompatibility").GetEvent("WeatherChangedButActually");
            weatherEvent.AddEventHandler(null, count);
            // The handler is removed in Dispose, so later landings do not count into this test's
            // variable.
            restore.Add(() => weatherEvent.RemoveEventHandler(null, count));
            // The weather is set on the moon before landing, so the sun animator reads it during
            // load. The event must fire exactly once for this landing.
            Moon.currentWeather = LevelWeatherType.Eclipsed;
            Land();
            Assert.Equal(LevelWeatherType.Eclipsed, SunAnimator.CurrentWeather);
            Assert.Equal(1, raised);
        }
    }
}
