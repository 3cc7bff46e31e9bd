/*
 * Builds a minimal game scene as network host and scripts one round through it. StartGame must run
 * first. It creates the network manager, the game managers on a Systems object filled while
 * inactive, the players, the ship's fields, the item list, the terminal and the HUD. Play then
 * buys unlockables, lands on a level, spawns its content and the cruiser, lets six hours pass and
 * leaves. The properties expose what was created, and Spawned collects what SpawnLevelContent
 * instantiates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Logging;
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;

namespace Host
{
    /// <summary>The game's part of the start: a host with its players plays one round on a moon.</summary>
    public class Round
    {
        private static readonly ManualLogSource log = BepInEx.Logging.Logger.CreateLogSource("Game");

        /// <summary>
        /// StartGame sets every one of these except Cruiser, which DeliverCruiser sets.
        /// </summary>
        public NetworkManager Network { get; private set; }
        public GameNetworkManager Session { get; private set; }
        public TimeOfDay Clock { get; private set; }
        public Terminal Terminal { get; private set; }
        public HUDManager Hud { get; private set; }
        public List<GameObject> Spawned { get; } = new List<GameObject>();
        public StartOfRound Ship { get; private set; }
        public VehicleController Cruiser { get; private set; }
        public RoundManager Rounds { get; private set; }
        public List<PlayerControllerB> Players { get; } = new List<PlayerControllerB>();
        /// <summary>
        /// Set PlayerCount before StartGame and Seed before Land. PlayerCount must be at least 1,
        /// since Players[0] becomes the local player and the spawn anchor.
        /// </summary>
        public int PlayerCount { get; set; } = 4;
        public int Seed { get; set; } = 1234;

        /// <summary>Starts the game as network host: players, the ship and the managers, then the first frames.</summary>
        public void StartGame()
        {
            Network = new GameObject("NetworkManager").AddComponent<NetworkManager>();
            Session = Network.gameObject.AddComponent<GameNetworkManager>();
            Session.Start();
            Session.isHostingGame = true;
            // The host is started before any NetworkObject is spawned, because spawning needs a
            // running server.
            Network.StartHost();
            var systems = new GameObject("Systems");
            // The managers are added while Systems is inactive, so their Awake and OnEnable wait
            // until SetActive(true), after players, levels and items are assigned.
            systems.SetActive(false);
            Ship = systems.AddComponent<StartOfRound>();
            Rounds = systems.AddComponent<RoundManager>();
            Clock = systems.AddComponent<TimeOfDay>();
            for (int i = 0; i < PlayerCount; i++)
            {
                // Names follow Unity's duplicate pattern: "Player", "Player (1)", "Player (2)",
                // "Player (3)".
                var go = new GameObject($"Player{(i == 0 ? "" : $" ({i})")}", typeof(NetworkObject));
                // Players stand 2 units apart along x, at 0, 2, 4 and 6 for four players.
                go.transform.position = new Vector3(i * 2f, 0f, 0f);
                var player = go.AddComponent<PlayerControllerB>();
                player.playerClientId = (ulong)i;
                player.actualClientId = (ulong)i;
                player.playerUsername = $"Player #{i}";
                // Only player 0 is marked as controlled.
                player.isPlayerControlled = i == 0;
                go.layer = 3;
                go.tag = "Player";
                player.thisController = go.AddComponent<CharacterController>();
                go.AddComponent<Rigidbody>();
                player.gameplayCamera = new GameObject("PlayerCamera").transform;
                player.gameplayCamera.SetParent(go.transform, false);
                player.gameplayCamera.localPosition = new Vector3(0f, 1.6f, 0f);
                player.playerBodyAnimator = new GameObject("ScavengerModel").AddComponent<Animator>();
                player.playerBodyAnimator.transform.SetParent(go.transform, false);
                // Eleven body-part transforms under the model, stacked 0.15 apart upward, so part
                // 10 sits at 1.5.
                player.bodyParts = new Transform[11];
                for (int b = 0; b < player.bodyParts.Length; b++)
                {
                    player.bodyParts[b] = new GameObject($"BodyPart{b}").transform;
                    player.bodyParts[b].SetParent(player.playerBodyAnimator.transform, false);
                    player.bodyParts[b].localPosition = new Vector3(0f, 0.15f * b, 0f);
                }
                Players.Add(player);
                // Each player's NetworkObject is owned by client id i, the same id as its
                // playerClientId.
                go.GetComponent<NetworkObject>().SpawnWithOwnership((ulong)i);
            }
            Ship.allPlayerScripts = Players.ToArray();
            Ship.allPlayerObjects = Players.Select(p => p.gameObject).ToArray();
            // Player 0 is the local player for both StartOfRound and GameNetworkManager.
            Ship.localPlayerController = Players[0];
            Session.localPlayerController = Players[0];
            Ship.shipBounds = new GameObject("ShipBounds") { layer = 2 }.AddComponent<BoxCollider>();
            // The bounds box is centered at z -40 and sized 20 by 10 by 20, so it spans x -10 to
            // 10, y -5 to 5 and z -50 to -30.
            Ship.shipBounds.transform.position = new Vector3(0f, 0f, -40f);
            ((BoxCollider)Ship.shipBounds).size = new Vector3(20f, 10f, 20f);
            Ship.explosionPrefab = new GameObject("Explosion");
            // The inactive template never runs itself, and copies made from it also start
            // inactive.
            Ship.explosionPrefab.SetActive(false);
            // Each level's id equals its array index, so Ship.levels[id] finds it; Play lands on
            // index 1, "Alpha".
            Ship.levels = new[] { Level("Company", "Safe", 0), Level("Alpha", "D", 1), Level("Beta", "B", 2) };
            Ship.magnetLever = new GameObject("MagnetLever", typeof(InteractTrigger));
            // Every interaction flips magnetOn, whichever player interacts.
            Ship.magnetLever.GetComponent<InteractTrigger>().onInteract.AddListener(p => Ship.magnetOn = !Ship.magnetOn);
            var gameItems = new GameObject("GameItems");
            // The holder stays inactive, so the item prefabs under it never run as live objects
            // and FindObjectsOfType skips them.
            gameItems.SetActive(false);
            Ship.allItemsList = ScriptableObject.CreateInstance<AllItemsList>();
            Ship.allItemsList.itemsList.AddRange(new[]
            {
                GameItem("Hive", gameItems.transform, 0, typeof(GrabbableObject)),
                GameItem("Gift", gameItems.transform, 152767, typeof(GiftBoxItem), typeof(MeshRenderer)),
                GameItem("Plastic cup", gameItems.transform, 0, typeof(GrabbableObject), typeof(MeshFilter), typeof(MeshRenderer)),
            });
            // The NetworkObject is added before activation, and Spawn comes only after activation,
            // so the managers wake with their fields set.
            systems.AddComponent<NetworkObject>();
            systems.SetActive(true);
            systems.GetComponent<NetworkObject>().Spawn();
            var terminal = new GameObject("Terminal");
            // Built inactive so the Terminal wakes with terminalNodes already holding the single
            // "info" keyword.
            terminal.SetActive(false);
            Terminal = terminal.AddComponent<Terminal>();
            var info = ScriptableObject.CreateInstance<TerminalKeyword>();
            // The keyword's text and asset name are both "info".
            info.word = info.name = "info";
            info.isVerb = true;
            Terminal.terminalNodes = ScriptableObject.CreateInstance<TerminalNodesList>();
            Terminal.terminalNodes.allKeywords = new[] { info };
            terminal.SetActive(true);
            Hud = new GameObject("HUDManager").AddComponent<HUDManager>();
            new GameObject("SoundManager").AddComponent<SoundManager>();
            // connectedPlayers is set to the full count, as if every player had joined.
            Session.connectedPlayers = PlayerCount;
            FrameClock.Run(0.1f);
            log.LogInfo($"Game started as host with {PlayerCount} players");
        }

        /// <summary>
        /// A level asset whose name, planet name and scene name are all the given name.
        /// </summary>
        private static SelectableLevel Level(string name, string risk, int id)
        {
            var level = ScriptableObject.CreateInstance<SelectableLevel>();
            level.name = level.PlanetName = name;
            level.sceneName = name;
            level.riskLevel = risk;
            level.levelID = id;
            return level;
        }

        /// <summary>One of the game's own scrap items with its id; its prefab, with its scan node, stays under an inactive holder, as an asset does.</summary>
        private static Item GameItem(string name, Transform holder, int id, params Type[] components)
        {
            // The components are added in the given order, and they must include GrabbableObject
            // or a subclass, since itemProperties is set through GetComponent on it.
            var item = ScriptableObject.CreateInstance<Item>();
            item.name = item.itemName = name;
            item.itemId = id;
            item.isScrap = true;
            item.spawnPrefab = new GameObject(name, typeof(NetworkObject));
            item.spawnPrefab.transform.SetParent(holder);
            foreach (var type in components) item.spawnPrefab.AddComponent(type);
            item.spawnPrefab.GetComponent<GrabbableObject>().itemProperties = item;
            // The scan node is a child at the prefab's local origin.
            new GameObject("ScanNode", typeof(ScanNodeProperties)).transform.SetParent(item.spawnPrefab.transform, false);
            return item;
        }

        /// <summary>Lands on a moon, lets the day pass, and leaves.</summary>
        public void Play()
        {
            // Index 1 is "Alpha" from the levels built in StartGame.
            var moon = Ship.levels[1];
            BuyFurniture();
            FrameClock.Run(1f);
            Land(moon);
            // SpawnLevelContent reads Rounds.currentLevel, so it must follow Land.
            SpawnLevelContent();
            DeliverCruiser();
            // Six steps, each a FrameClock.Run(1f) followed by one OnHourChanged call.
            for (int hour = 0; hour < 6; hour++)
            {
                FrameClock.Run(1f);
                Clock.OnHourChanged();
            }
            // Only active GrabbableObjects are listed, each with its scrap value, such as
            // "Hive(Clone) (25)".
            log.LogInfo("Items lying about: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<GrabbableObject>().Select(g => $"{g.name} ({g.scrapValue})")));
            Leave();
            log.LogInfo("Round over");
        }

        /// <summary>The crew buys what the terminal's store sells of the ship's unlockables; the ship places it.</summary>
        public void BuyFurniture()
        {
            // Nodes with a negative shipUnlockableID are skipped; each remaining node spawns its
            // unlockable once, and its cost is only logged.
            foreach (var node in Terminal.terminalNodes.terminalNodes.Where(n => n.shipUnlockableID >= 0))
            {
                log.LogInfo($"Buying {node.creatureName} for {node.itemCost} credits");
                Ship.SpawnUnlockable(node.shipUnlockableID);
            }
        }

        public void Land(SelectableLevel moon)
        {
            log.LogInfo($"Landing on {moon.PlanetName} (seed {Seed})");
            // The level id is recorded before LoadNewLevel receives the seed and level.
            Ship.currentLevelID = moon.levelID;
            Rounds.LoadNewLevel(Seed, moon);
            Ship.fullyLoadedPlayers.Clear();
            // fullyLoadedPlayers is refilled with every player's id, so all players count as
            // having loaded the level.
            Ship.fullyLoadedPlayers.AddRange(Players.Select(p => p.playerClientId));
            Rounds.SetPowerOffAtStart();
            Rounds.FinishGeneratingLevel();
            Ship.inShipPhase = false;
            Ship.shipHasLanded = true;
            // Outside nodes ring (0,0,40) and inside nodes ring (0,-100,0), each 25 units out.
            Rounds.outsideAINodes = AINodes("OutsideAINode", new Vector3(0f, 0f, 40f));
            Rounds.insideAINodes = AINodes("AINode", new Vector3(0f, -100f, 0f));
            PlaceMainEntrance();
        }

        /// <summary>
        /// Starts empty, so the first landing destroys nothing; later landings destroy the previous
        /// pair before building a new one.
        /// </summary>
        private EntranceTeleport[] mainEntrance = new EntranceTeleport[0];

        /// <summary>The level's main entrance (id 0): the door outside and the one inside, each leading to the other.</summary>
        private void PlaceMainEntrance()
        {
            foreach (var door in mainEntrance) UnityEngine.Object.Destroy(door.gameObject);
            // The outside door at (0,0,20) is the building entrance and the inside door at
            // (0,-100,-30) is not. Afterward each door's exitPoint is set to the other door's
            // entrancePoint.
            mainEntrance = new[] { (true, new Vector3(0f, 0f, 20f)), (false, new Vector3(0f, -100f, -30f)) }.Select(d =>
            {
                var door = new GameObject("EntranceTeleportA").AddComponent<EntranceTeleport>();
                (door.isEntranceToBuilding, door.transform.position) = d;
                door.entrancePoint = new GameObject("EntrancePoint").transform;
                door.entrancePoint.SetParent(door.transform, false);
                return door;
            }).ToArray();
            (mainEntrance[0].exitPoint, mainEntrance[1].exitPoint) = (mainEntrance[1].entrancePoint, mainEntrance[0].entrancePoint);
        }

        /// <summary>Spawns one of each enemy, map object and scrap item on the current level's lists, near the first player.</summary>
        public void SpawnLevelContent()
        {
            var level = Rounds.currentLevel;
            // Content spawns 10 units along z from player 0. Enemies go at that point, map objects
            // 3 units toward +x and scrap 3 units toward -x. With player 0 at the origin that is
            // (0,0,10), (3,0,10) and (-3,0,10).
            var near = Players[0].transform.position + new Vector3(0f, 0f, 10f);
            // Entries whose enemy type or prefab is missing are skipped.
            foreach (var e in level.Enemies.Concat(level.OutsideEnemies).Concat(level.DaytimeEnemies).Where(e => e.enemyType?.enemyPrefab != null))
            {
                log.LogInfo($"Spawning enemy {e.enemyType.enemyName}");
                var reference = Rounds.SpawnEnemyGameObject(near, 0f, -1, e.enemyType);
                // Only references that resolve to a spawned object are added to Spawned.
                if (reference.TryGet(out var spawned)) Spawned.Add(spawned.gameObject);
            }
            foreach (var m in level.spawnableMapObjects.Where(m => m.prefabToSpawn != null))
            {
                log.LogInfo($"Spawning map object {m.prefabToSpawn.name}");
                var go = UnityEngine.Object.Instantiate(m.prefabToSpawn, near + new Vector3(3f, 0f, 0f), Quaternion.identity);
                // Spawn(true) ties the object's lifetime to the scene; map objects with no
                // NetworkObject in their children are added to Spawned without spawning.
                go.GetComponentInChildren<NetworkObject>()?.Spawn(true);
                Spawned.Add(go);
            }
            foreach (var s in level.spawnableScrap.Where(s => s.spawnableItem?.spawnPrefab != null))
            {
                log.LogInfo($"Spawning scrap {s.spawnableItem.itemName}");
                var go = UnityEngine.Object.Instantiate(s.spawnableItem.spawnPrefab, near + new Vector3(-3f, 0f, 0f), Quaternion.identity);
                go.GetComponent<NetworkObject>()?.Spawn();
                var grabbable = go.GetComponent<GrabbableObject>();
                if (grabbable != null)
                {
                    // itemProperties is taken from the spawn entry only when the prefab left it
                    // null.
                    grabbable.itemProperties ??= s.spawnableItem;
                    // Integer Random.Range excludes its max, and Math.Max keeps the range valid.
                    // With min 30 and max 80 the value is 30 to 79; with min 30 and max 20 it is
                    // Range(30,30), which gives 30.
                    grabbable.SetScrapValue(UnityEngine.Random.Range(s.spawnableItem.minValue, Math.Max(s.spawnableItem.minValue, s.spawnableItem.maxValue)));
                }
                Spawned.Add(go);
            }
        }

        /// <summary>The cruiser bought from the store is delivered beside the ship, headlights off.</summary>
        public VehicleController DeliverCruiser()
        {
            log.LogInfo("The cruiser is delivered");
            var go = new GameObject("CompanyCruiser", typeof(NetworkObject));
            // The cruiser appears 6 units toward -z from player 0.
            go.transform.position = Players[0].transform.position + new Vector3(0f, 0f, -6f);
            var lights = new GameObject("HeadLights");
            lights.transform.SetParent(go.transform, false);
            // The headlights container starts inactive, so the lights are off on delivery.
            lights.SetActive(false);
            Cruiser = go.AddComponent<VehicleController>();
            Cruiser.headlightsContainer = lights;
            go.GetComponent<NetworkObject>().Spawn();
            FrameClock.Run(0.1f);
            return Cruiser;
        }

        /// <summary>The level's AI nodes: a ring of tagged points around the center, as the moon's scene places them.</summary>
        private static GameObject[] AINodes(string tag, Vector3 center)
        {
            // Eight nodes 45 degrees apart on a circle of radius 25: i=0 sits at center+(0,0,25)
            // and i=2 at center+(25,0,0).
            return Enumerable.Range(0, 8).Select(i =>
            {
                // Each node is both named and tagged with the given tag, so that tag must be
                // defined in the project.
                var node = new GameObject(tag) { tag = tag };
                node.transform.position = center + Quaternion.Euler(0f, i * 45f, 0f) * new Vector3(0f, 0f, 25f);
                return node;
            }).ToArray();
        }

        public void Leave()
        {
            log.LogInfo("The ship leaves");
            Ship.ShipLeave();
            // The HUD gets player 0's death flag and whether every player died.
            Hud.SetPlayerLevel(Players[0].isPlayerDead, false, Players.All(p => p.isPlayerDead));
            Rounds.UnloadSceneObjectsEarly();
            FrameClock.Run(0.5f);
            // ShipHasLeft comes last, after the scene objects are unloaded and FrameClock has run.
            Ship.ShipHasLeft();
        }
    }
}
