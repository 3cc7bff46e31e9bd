/*
 * Checks a patch that tags repeated game log lines and holds each numbered group of lines to at
 * most one print per cooldown. A settings file lists the groups and gives each a cooldown in
 * frames. A group left out of the list prints the game's lines untouched, and a cooldown of zero
 * silences its lines. The tests build bare game objects with Make and drive the game's methods by
 * hand, one frame at a time, through Capture, which records what Unity logs during each call. They
 * compare that output with the lines the game's own code would log. Restart rewrites the settings
 * file and adds a fresh patch component, so a test that edits settings must restore the file
 * afterwards, as the last test does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using bunny;
using GameNetcodeStuff;
using HarmonyLib;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Tests.NoConsoleSpam
{
    /// <summary>
    /// Minimal target the zap gun's scan can find; it implements IShockableWithGun by handing back
    /// its own transform.
    /// </summary>
    public class Shockable : MonoBehaviour, IShockableWithGun
    {
        public Transform GetShockableTransform() => transform;
    }

    public class NoConsoleSpamTests
    {
        /// <summary>
        /// Instance members of any visibility, so that Get and Iterator can reach the game's
        /// private fields and coroutine methods, such as playersInShower and ScanGun.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// Expected default cooldown of each group, indexed by group number, so the tests never
        /// read index 0. The same number must appear in every tagged line's [NCS:cooldown-frame]
        /// suffix, and it is the least frame gap allowed between two prints of one line. Groups 10,
        /// 24 and 30 default to zero and have no entry in the cases list.
        /// </summary>
        private static readonly uint[] Defaults = { 0, 180, 480, 480, 60, 600, 180, 60, 600, 180, 0, 1, 240, 240, 300, 480, 600, 180, 300, 480, 180, 300, 600, 180, 0, 180, 300, 480, 300, 600, 0, 600, 600, 480, 480 };
        /// <summary>
        /// Settings file of the patch under test, located through the shared fixture.
        /// </summary>
        private static string ConfigPath => GameFixture.ConfigPath("4902.No_Console_Spam");

        /// <summary>A component as a scene would place it; behaviours are disabled so that only the test calls them.</summary>
        private static T Make<T>(string name, Vector3 at = default, Transform parent = null) where T : Component
        {
            var c = Go(name, at, parent).AddComponent<T>();
            // A component that is not a Behaviour, such as a Collider, is returned as added.
            if (c is Behaviour b) b.enabled = false;
            return c;
        }

        /// <summary>
        /// The parent is set after the position, and SetParent keeps world position by default, so
        /// the object stays at the given world point under its parent.
        /// </summary>
        private static GameObject Go(string name, Vector3 at = default, Transform parent = null)
        {
            var go = new GameObject(name);
            go.transform.position = at;
            if (parent != null) go.transform.SetParent(parent);
            return go;
        }

        /// <summary>
        /// The field must exist on the runtime type; otherwise GetField returns null and the read
        /// throws.
        /// </summary>
        private static object Get(object o, string field) => o.GetType().GetField(field, Any).GetValue(o);
        /// <summary>
        /// Returns the coroutine's enumerator unstarted. Callers step it with MoveNext, either to
        /// the end within one frame or one step per frame.
        /// </summary>
        private static IEnumerator Iterator(object o, string method, params object[] args) => (IEnumerator)o.GetType().GetMethod(method, Any).Invoke(o, args);
        private static string[] E(params string[] lines) => lines;

        /// <summary>Runs <paramref name="frames"/> frames, calling <paramref name="call"/> in each; returns the lines its calls logged.</summary>
        private static List<string> Capture(int frames, Action<List<string>> call)
        {
            var lines = new List<string>();
            // A single delegate instance is kept, so the -= in finally removes exactly the handler
            // added for that frame.
            Application.LogCallback cb = (text, stack, type) => lines.Add(text);
            for (int f = 0; f < frames; f++)
            {
                // The frame advances before the call, so every line the call logs carries the new
                // Time.frameCount. The handler is attached only around the call, so anything Step
                // itself logs is not recorded.
                FrameClock.Step();
                Application.logMessageReceived += cb;
                // The call gets the same list on every frame and the list keeps growing, so
                // callers track how far they have read (see seen below).
                try { call(lines); }
                finally { Application.logMessageReceived -= cb; }
            }
            return lines;
        }

        /// <summary>The game restarts with edited settings (they are read once, in Awake).</summary>
        private static void Restart(Func<string, string> edit)
        {
            // Order matters here: the edited text is written first, then patches under that
            // Harmony id are removed, then a fresh component is added that reads the file in
            // Awake.
            File.WriteAllText(ConfigPath, edit(File.ReadAllText(ConfigPath)));
            new Harmony("MonoMod.ILHook").UnpatchAll("MonoMod.ILHook");
            new GameObject("No_Console_Spam").AddComponent<no_console_spam>();
        }

        private static PlayerControllerB Player(string name)
        {
            var p = Make<PlayerControllerB>(name);
            // The collider lets the player stand in as feet for the trigger and collision methods
            // called in the cases.
            p.gameObject.AddComponent<Collider>();
            return p;
        }

        [Fact]
        public void SettingsAreWrittenWithTheirDefaults()
        {
            // The fixture is loaded first, so the settings file exists to be read.
            GameFixture.Load();
            string text = File.ReadAllText(ConfigPath);
            Assert.Contains("enabled = true", text);
            // The group list must name all 34 groups as two-digit numbers in order, e.g.
            // {01,02,...,34}.
            Assert.Contains("cd_list = {" + string.Join(",", Enumerable.Range(1, 34).Select(n => n.ToString("00"))) + "}", text);
            // Carriage returns are stripped, so either line ending passes. The trailing newline
            // stops a prefix match: 11_cooldown = 1 would otherwise also pass on a line reading
            // 11_cooldown = 180.
            for (int n = 1; n <= 34; n++) Assert.Contains($"{n:00}_cooldown = {Defaults[n]}\n", text.Replace("\r", ""));
        }

        [Fact]
        public void EveryGroupLogsAtMostOncePerCooldownWithTheGamesValues()
        {
            // The shared round supplies the HUD and the nav-mesh helper used by cases 4 and 18.
            var round = GameFixture.Round;
            var player = Player("Worker");
            player.jetpackControls = player.isInHangarShipRoom = true;
            // Case 1 runs under this state, and its expected line echoes the velocity, 2.5.
            player.averageVelocity = 2.5f;
            var feet = player.GetComponent<Collider>();
            // A dead player and a controlled watcher give the snake, walkie and fox cases their
            // other kinds of player.
            var dead = Player("Dead");
            dead.isPlayerDead = true;
            var watcher = Player("Watcher");
            watcher.isPlayerControlled = true;
            var enemy = Make<EnemyAI>("Enemy");
            enemy.movingTowardsTargetPlayer = true;
            enemy.targetPlayer = player;
            // Holds the HUD's SetPlayerLevelSmoothly coroutine across frames for case 4. Each
            // frame takes one step, and a new run with 5 starts once the previous one is finished.
            IEnumerator level = null;
            var snakes = new[] { Make<FlowerSnakeEnemy>("Snake"), Make<FlowerSnakeEnemy>("Snake") };
            var desk = Make<DepositItemsDesk>("Desk");
            desk.doorOpen = true;
            var shower = Make<ShowerTrigger>("Shower");
            ((List<PlayerControllerB>)Get(shower, "playersInShower")).Add(player);
            // The decal is a child of the player, matching the expected line that finds spray
            // decal #0 as a child of the player.
            var decal = Go("Decal", default, player.transform);
            shower.sprayDecals.Add(decal);
            var giant = Make<ForestGiantAI>("Giant");
            giant.agent = Make<NavMeshAgent>("Agent");
            giant.lostPlayerInChase = true;
            var web = Make<SandSpiderWebTrap>("Web");
            // Objects whose cases depend on distances get their own far coordinates (x 700, x
            // 1000, z 2000 to 5000), so each distance in a case involves only the points that case
            // sets.
            var zap = Make<PatcherTool>("Zap gun", new Vector3(700f, 0f, 0f));
            zap.scanTarget = Make<Shockable>("Target").gameObject;
            zap.gunOverheat = 3f;
            var walkies = Enumerable.Range(0, 4).Select(n => Make<WalkieTalkie>("Walkie")).ToArray();
            // Walkie 1 is held by the dead player, walkies 2 and 3 by the watcher, and only walkie
            // 3 is in use and pocketed. Of the four, only walkies 0 and 3 are put into the shared
            // list.
            walkies[1].playerHeldBy = dead;
            walkies[2].playerHeldBy = walkies[3].playerHeldBy = watcher;
            walkies[3].isBeingUsed = walkies[3].isPocketed = true;
            WalkieTalkie.allWalkieTalkies.Clear();
            WalkieTalkie.allWalkieTalkies.AddRange(new[] { walkies[0], walkies[3] });
            var cord = Make<ShipAlarmCord>("Cord");
            var dog = Make<MouthDogAI>("Dog", new Vector3(1000f, 0f, 0f));
            var bug = Make<HoarderBugAI>("Bug");
            var loose = Make<GrabbableObject>("Loose");
            var held = Make<GrabbableObject>("Held");
            held.isHeld = true;
            var sand = Make<QuicksandTrigger>("Quicksand");
            var stone = Make<Collider>("Stone");
            var masked = Make<MaskedPlayerEnemy>("Masked", new Vector3(0f, 0f, 2000f));
            var foxes = new[] { Make<BushWolfEnemy>("Fox"), Make<BushWolfEnemy>("Fox") };
            // Three spores on z 3000 at x 0, 1 and 50: two are 1 apart and one is far from both.
            // They start inactive, and case 22 switches subsets on.
            var spores = new[] { 0f, 1f, 50f }.Select(x => Go("Spore", new Vector3(x, 0f, 3000f))).ToArray();
            foreach (var spore in spores) { spore.tag = "MoldSpore"; spore.SetActive(false); }
            var mold = Make<MoldSpreadManager>("Mold");
            var moldAt = new Vector3(0f, 0f, 5000f);
            var truck = Make<VehicleController>("Truck", new Vector3(0f, 0f, 4000f));
            // A grabbable cargo item sits 1 unit from the truck as its child, for the
            // collect-items case.
            Make<Collider>("Cargo", new Vector3(0f, 0f, 4001f), truck.transform).gameObject.AddComponent<GrabbableObject>();
            var dropship = Make<ItemDropship>("Dropship");
            dropship.deliveringVehicle = true;
            var cave = Make<CaveDwellerAI>("Baby");
            cave.observingPlayer = player;
            // The like meter of 0.5 is echoed in case 27's expected line.
            cave.playerMemory.Add(new BabyPlayerMemory { player = player, likeMeter = 0.5f });
            var region = Make<PlayerPhysicsRegion>("Region");
            var sprays = new[] { Make<SprayPaintItem>("Spray"), Make<SprayPaintItem>("Spray") };
            sprays[0].isSpraying = true;
            var flashlight = Make<FlashlightItem>("Flashlight");
            flashlight.playerHeldBy = player;

            // Each call returns the lines the game's own code would have shown (a trailing * matches any end).
            var cases = new List<(int group, int strings, Func<IEnumerable<string>> run)>
            {
                (1, 1, () => { player.Update(); return E( "Average velocity: 2.5"); }),
                (2, 1, () => { enemy.PlayerIsTargetable(player, true); return E( "Targetable A"); }),
                (3, 2, () => { enemy.Update(); return E( "Set destination to target player A", "Set destination to target player B"); }),
                (4, 1, () => { if (level == null || !level.MoveNext()) level = Iterator(round.Hud, "SetPlayerLevelSmoothly", 5); return E( "Level up timer: (timer)"); }),
                (5, 4, () =>
                {
                    // Clinging is set again on every frame before both snakes run, one on a living
                    // player and one on the dead one.
                    snakes[0].clingingToPlayer = player;
                    snakes[1].clingingToPlayer = dead;
                    foreach (var snake in snakes) snake.DoAIInterval();
                    return E( "FS 1", "FS 2", "FS 3", "FS 4");
                }),
                (6, 1, () => { player.TeleportPlayer(Vector3.zero); return E( "Called teleport function on Worker"); }),
                (7, 2, () =>
                {
                    // Each frame runs the desk once with a held item on the counter and once with
                    // the counter empty. The timers in the expected text are read after both
                    // calls, so they match what the desk printed.
                    desk.itemsOnCounter.Add(held);
                    desk.Update();
                    desk.itemsOnCounter.Clear();
                    desk.Update();
                    return E( "Desk: Waiting to grab the items on the desk; " + Get(desk, "grabObjectsTimer"), "Desk: no objects on counter, waiting with door open; " + Get(desk, "waitingWithDoorOpenTimer"));
                }),
                (8, 2, () => { decal.SetActive(true); shower.Update(); return E( "Shower is running with players inside!", "spray decal #0 found as child of " + player); }),
                (9, 1, () => { giant.Update(); return E( "agent speed: " + giant.agent.speed); }),
                (11, 1, () => { web.PlayerLeaveWeb(player); web.PlayerLeaveWeb(player); return E( "Player leave web called"); }),
                (12, 9, () =>
                {
                    // The scan coroutine runs to its end within the frame.
                    var scan = Iterator(zap, "ScanGun");
                    while (scan.MoveNext()) { }
                    var at = new Vector3(700f, 0f, 0.5f);
                    zap.GunMeetsConditionsToShock(player, at);
                    zap.ItemActivate(true);
                    zap.ItemActivate(true);
                    // The linecast is repeated with the game's own mask, so the expected text
                    // carries the result the gun saw.
                    bool linecast = Physics.Linecast(zap.transform.position, at, StartOfRound.Instance.collidersAndRoomMask, QueryTriggerInteraction.Ignore);
                    return E( "Scan A", "Scan B", "Got shockable transform name : Target", "Zap gun light off!!!", "Target position: " + at, $"Gun not meeting conditions to zap; True; True; {linecast}", "Use patcher tool", "Stop shocking gun", "Start scanning gun");
                }),
                (13, 9, () =>
                {
                    walkies[0].SetLocalClientSpeaking(true);
                    walkies[0].SendWalkieTalkieStartTransmissionSFX(0);
                    // Each of the four walkies is checked against walkie 0, including the two left
                    // out of the shared list.
                    foreach (var w in walkies) walkies[0].PlayerIsHoldingAnotherWalkieTalkie(w);
                    return E( "Set local client speaking on walkie talkie: True", "Walkie talkie A", "Walkie talkie #0 Walkie B", "Walkie talkie #1 Walkie B", "is walkie being used: False", "is walkie being used: True", "Walkie talkie #1  Walkie C", "False A", "False B", "False C", "True");
                }),
                (14, 1, () => { cord.HoldCordDown(); return E( "HOLD horn local client called"); }),
                (15, 6, () =>
                {
                    // Noise is 2 units above ground, and heard is the same point at y 0. Traced
                    // from the dog at (1000,0,0), the distance is the square root of 29, about
                    // 5.39.
                    var noise = new Vector3(1003f, 2f, 4f);
                    var heard = new Vector3(1003f, 0f, 4f);
                    dog.DetectNoise(noise, 1f);
                    dog.ReactToOtherDogHowl(noise);
                    dog.EndLungeClientRpc();
                    float d = Vector3.Distance(dog.transform.position, noise);
                    return E( $"dog 'Dog': Heard noise! Distance: {d} meters", $"Mouth dog targetPos 1: {noise}; distanceToNoise: {d}", "Mouth dog targetPos 2: " + heard, "Dog lastheardnoisePosition: " + heard, "Setting lastHeardNoisePosition to " + noise, "Ending lunge");
                }),
                (16, 2, () => { enemy.SwitchToBehaviourStateOnLocalClient(1 - enemy.currentBehaviourStateIndex); return E( "Current behaviour state: 0", "Current behaviour state: 1", "CHANGING BEHAVIOUR STATE!!! to 0", "CHANGING BEHAVIOUR STATE!!! to 1"); }),
                (17, 2, () => { bug.SetGoTowardsTargetObject(loose.gameObject); bug.SetGoTowardsTargetObject(held.gameObject); return E( "Bug: Setting target object and going towards it.", "Bug: i found an object but cannot reach it (or it has been taken by another bug): Held"); }),
                (18, 1, () => { round.Rounds.GetRandomNavMeshPositionInRadius(Vector3.zero, 0f); return E( "Unable to get random nav mesh position in radius! Returning old pos"); }),
                (19, 5, () =>
                {
                    // Feet enter the sand, then an unrelated collider exits, then feet exit twice,
                    // so every exit path in the expected lines is reached.
                    sand.OnTriggerStay(feet);
                    sand.OnExit(stone);
                    sand.OnExit(feet);
                    sand.OnExit(feet);
                    return E( "Set local player to sinking!", "Quicksand is sinking local player!", "Quicksand is sinking local player! B", "Quicksand is sinking local player! C", "Quicksand is not sinking local player!");
                }),
                (20, 1, () =>
                {
                    // The game checks only the local player's touches.
                    var local = GameNetworkManager.Instance.localPlayerController;
                    // The touch check is made with the worker as local player, and finally puts
                    // the real one back even if the call throws.
                    GameNetworkManager.Instance.localPlayerController = player;
                    try { enemy.MeetsStandardPlayerCollisionConditions(feet); }
                    finally { GameNetworkManager.Instance.localPlayerController = local; }
                    return E( "Player is not targetable");
                }),
                (21, 3, () =>
                {
                    // The noises are 2000, 4 and 10 units from the masked enemy. The expected
                    // loudness values, 1/4 and 1/10, equal a loudness of 1 over the two near
                    // distances.
                    foreach (float z in new[] { 0f, 2004f, 2010f }) masked.DetectNoise(new Vector3(0f, 0f, z), 1f);
                    return E( "Can't hear noise reason A", "Noise heard relative loudness: " + 1f / 4f, "Noise heard relative loudness: " + 1f / 10f, "Can't hear noise reason B");
                }),
                (22, 15, () =>
                {
                    var ship = StartOfRound.Instance;
                    var players = ship.allPlayerScripts;
                    // Only the watcher is listed while the foxes update, and the real list is put
                    // back before the spore part.
                    ship.allPlayerScripts = new[] { watcher };
                    var expected = "ABDEFGHIJ".Select(c => "Fox " + c).Concat(new[] { "Fox spotted meter: 1", "Fox spotted meter: 0" }).ToList();
                    for (int i = 0; i < 2; i++)
                    {
                        // Fox 0 stands 5 units in front of the watcher facing it, with spotted
                        // meter 1. Fox 1 stands 5 units behind, facing away, with meter 0.
                        foxes[i].transform.position = watcher.transform.position + watcher.transform.forward * (i == 0 ? 5f : -5f);
                        foxes[i].transform.forward = watcher.transform.forward * (i == 0 ? -1f : 1f);
                        foxes[i].spottedMeter = 1 - i;
                        foxes[i].Update();
                        var to = watcher.transform.position - foxes[i].transform.position;
                        // Distance and angle are computed from the placement, so the float text
                        // matches the fox's line exactly.
                        expected.Add($"Fox C; {to.magnitude}; {Vector3.Angle(watcher.transform.forward, -to)}");
                    }
                    ship.allPlayerScripts = players;
                    // The subsets are none, spore 2 alone, and spores 0 and 1 together. They give
                    // the no-spores line, then surrounded by 0 with the lone-spore cancel, then
                    // surrounded by 1.
                    foreach (var active in new[] { new int[0], new[] { 2 }, new[] { 0, 1 } })
                    {
                        foreach (int i in active) spores[i].SetActive(true);
                        foxes[1].GetBiggestWeedPatch();
                        foreach (int i in active) spores[i].SetActive(false);
                    }
                    return expected.Concat(new[] { "Bush wolf: No game objects found with spore tag; cancelling", "0: Mold spore Spore at " + spores[2].transform.position + " surrounded by 0", "0: Mold spore Spore at " + spores[0].transform.position + " surrounded by 1",
                        "Bush wolf: Most surrounding spores is 0", "Bush wolf: Most surrounding spores is 1", "Bush wolf: All spores found were lone spores; cancelling" });
                }),
                (23, 11, () =>
                {
                    // The list is cleared, then two generations at the same point leave spores
                    // near one another. The count and last index near the first spore are taken
                    // before the destroy, because the expected lines report them.
                    mold.generatedMold.Clear();
                    mold.GenerateMold(moldAt, 2);
                    mold.GenerateMold(moldAt, 2);
                    var first = mold.generatedMold[0].spawnPosition;
                    int count = mold.generatedMold.Count(s => Vector3.Distance(s.spawnPosition, first) < 1f);
                    int index = mold.generatedMold.FindLastIndex(s => Vector3.Distance(s.spawnPosition, first) < 1f);
                    mold.DestroyMoldAtPosition(first);
                    // Destroyed entries are read after the destroy. A third generation then
                    // reports adding to previously destroyed mold.
                    var gone = mold.destroyedMold.Select(g => "Growing back mold at index " + g.generationId).ToList();
                    mold.GenerateMold(moldAt, 1);
                    // Entries ending in * match lines with varying ends, e.g. Mold #*. The 81
                    // closing lines cover every pair i, n in 0..8, and only n of 0 reads False.
                    return gone.Concat(new[] { "Mold iteration 0", "Mold iteration 1", "Spore duplication count: 1", "Spore duplication count: 2", "Spore duplication count: 3", "Mold #*", "previousSpores[0]: pos " + moldAt + ", marked False", "previousSpores[*",
                        "Added spore", "Spore #*", "Adding mold to previously destroyed mold", "Index: " + index, $"weeds found at pos {first}: {count}" })
                        .Concat(from i in Enumerable.Range(0, 9) from n in Enumerable.Range(0, 9) select $"{i}; {n}; too close?: {n > 0}");
                }),
                (25, 6, () => { truck.CollectItemsInTruck(); truck.PlayCollisionAudio(Vector3.zero, 2, 1); return E( "Collect items in truck A", "Collect items in truck B; 1", "Collect items in truck C; True", "True; True; True", "Magneted? : False", "Play collision audio with type 2 A"); }),
                (26, 1, () => { dropship.Update(); return E( "Setting position of ropes"); }),
                (27, 1, () => { cave.BabyUpdate(); return E( $"Following player, like meter: 0.5; decreasing loneliness by {Time.deltaTime * (0.07f / 1.5f)} * Time.deltaTime"); }),
                (28, 1, () => { var grab = Iterator(player, "GrabObject"); while (grab.MoveNext()) { } return E( "grabInvalidated: False"); }),
                (29, 1, () => { region.OnTriggerStay(feet); return E( "Got player in physics region: " + player); }),
                (31, 1, () => { sprays[0].LateUpdate(); return E( "Spraying, depleting tank"); }),
                (32, 4, () =>
                {
                    // A tank of 1 and then 0 gives the not-empty line and then the empty line,
                    // before the spray is released.
                    foreach (float tank in new[] { 1f, 0f }) { sprays[1].sprayCanTank = tank; sprays[1].ItemActivate(true, true); }
                    sprays[1].ItemActivate(false, false);
                    return E( "Start using spray", "Spray not empty", "Spray empty", "Stop using spray");
                }),
                (33, 2, () => { flashlight.SwitchFlashlight(true); return E( "Flashlight click. playerheldby null?: True", "Flashlight being disabled or enabled: True"); }),
                (34, 1, () => { loose.ActivateItemClientRpc(true); return E( "Is being used set to True by RPC"); }),
            };

            // Each tagged line is kept as (group, template, frame), so the checks after Capture
            // can count strings and measure gaps.
            var printed = new List<(int group, string template, int frame)>();
            // Index into the shared lines list of the first line not yet checked; it carries over
            // from frame to frame.
            int seen = 0;
            // The largest default cooldown is 600, so 1201 frames leave room for every line to
            // print at least twice, as the check below requires.
            Capture(1201, lines =>
            {
                foreach (var (group, strings, run) in cases)
                {
                    // Runs the case's calls for this frame. Only the lines after seen were logged
                    // by these calls.
                    var expected = run().ToList();
                    foreach (var line in lines.Skip(seen))
                    {
                        // Every printed line must end in [NCS:cooldown-frame]. Singleline lets a
                        // message span several lines.
                        var m = Regex.Match(line, @"^(.*) \[NCS:(\d+)-(\d+)\]$", RegexOptions.Singleline);
                        Assert.True(m.Success, $"group {group}: the game's line printed: {line}");
                        Assert.Equal($"{Defaults[group]}-{Time.frameCount}", m.Groups[2].Value + "-" + m.Groups[3].Value);
                        string msg = m.Groups[1].Value;
                        // A message matches an expected line exactly, or by prefix when the
                        // expected line ends in *.
                        Assert.True(expected.Any(e => e == msg || e.EndsWith("*") && msg.StartsWith(e[..^1])), $"group {group}: unexpected {msg}");
                        // Numbers and True/False become #, except a number right after a leading
                        // FS. E.g. Current behaviour state: 0 and 1 both become Current behaviour
                        // state: #, which is why group 16 expects 2 strings from 4 lines, while FS
                        // 1 to FS 4 stay apart.
                        printed.Add((group, Regex.Replace(msg, @"(?<!^FS )-?\d+(\.\d+)?(E-?\d+)?|True|False", "#"), Time.frameCount));
                    }
                    seen = lines.Count;
                }
            });
            foreach (var (group, strings, run) in cases)
            {
                // The number of distinct templates must equal the case's strings count.
                var mine = printed.Where(p => p.group == group).GroupBy(p => p.template).ToList();
                Assert.True(mine.Count == strings, $"group {group}: {mine.Count} of {strings} strings printed");
                foreach (var s in mine)
                {
                    var frames = s.Select(p => p.frame).ToList();
                    Assert.True(frames.Count >= 2, $"group {group}: {s.Key} printed {frames.Count} times");
                    // Consecutive prints of one template must be at least the group's default
                    // cooldown apart.
                    Assert.All(frames.Zip(frames.Skip(1)), f => Assert.True(f.Second - f.First >= Defaults[group], $"group {group}: {s.Key} at frames {f.First} and {f.Second}"));
                }
            }
        }

        [Fact]
        public void ACooldownOfZeroRemovesTheLinesAndTheMethodsStillRun()
        {
            GameFixture.Load();
            var player = Player("Worker");
            var trigger = Make<InteractTrigger>("Ladder");
            trigger.specialCharacterAnimation = true;
            var item = Make<GrabbableObject>("Item");
            var mesh = Go("Mesh", default, item.transform).AddComponent<SkinnedMeshRenderer>();
            // Under the default settings, none of these calls logs anything in 5 frames.
            Assert.Empty(Capture(5, _ => { player.ItemSecondaryUse_performed(); trigger.HoldInteractNotFilled(); item.EnableItemMeshes(false); }));
            // The methods still take effect: the trigger is marked as interacted early and the
            // mesh is turned off.
            Assert.True(trigger.interactedEarly);
            Assert.False(mesh.enabled);
        }

        [Fact]
        public void AGroupLeftOutOfTheListOrTheWholeModSwitchedOffLeavesTheGamesLines()
        {
            GameFixture.Load();
            // The unedited text is kept so that finally can put it back.
            string original = File.ReadAllText(ConfigPath);
            var player = Player("Worker");
            player.jetpackControls = player.isInHangarShipRoom = true;
            player.averageVelocity = 4f;
            var snake = Make<FlowerSnakeEnemy>("Snake");
            var enemy = Make<EnemyAI>("Enemy");
            List<string> left, off;
            try
            {
                // Group 1 drops out of the list, and group 5 gets a cooldown of 3. Over 12 frames
                // the snake's FS 1 then prints at frames f, f+3, f+6 and f+9.
                Restart(t => t.Replace("cd_list = {01,", "cd_list = {").Replace("05_cooldown = 600", "05_cooldown = 3"));
                left = Capture(12, _ => { player.Update(); snake.DoAIInterval(); });
                // With the patch switched off, every line comes out untagged on every frame, in
                // call order.
                Restart(t => t.Replace("enabled = true", "enabled = false"));
                off = Capture(4, _ => { player.ItemSecondaryUse_performed(); enemy.PlayerIsTargetable(player, true); });
            }
            finally
            {
                File.WriteAllText(ConfigPath, original);
                // A restart with the restored file brings back the defaults for later tests.
                Restart(t => t);
            }
            // Group 1 is out of the list, so its line prints untagged on all 12 frames.
            Assert.Equal(12, left.Count(l => l == "Average velocity: 4"));
            // The prefix FS 1 [NCS:3- is 12 characters long, so l[12..^1] is the frame number
            // without the closing bracket.
            var fs = left.Where(l => l.StartsWith("FS 1 [NCS:3-")).Select(l => int.Parse(l[12..^1])).ToList();
            Assert.Equal(4, fs.Count);
            Assert.All(fs.Zip(fs.Skip(1)), f => Assert.Equal(3, f.Second - f.First));
            var frame = "ABCDEFG".Select(c => "secondary use " + c).Append("Targetable A");
            // Each frame yields secondary use A to G, then Targetable A, four times over.
            Assert.Equal(Enumerable.Repeat(frame, 4).SelectMany(f => f), off);
            // Once the defaults are back, this method's lines are silenced again.
            Assert.Empty(Capture(3, _ => player.ItemSecondaryUse_performed()));
        }
    }
}
