/*
 * Rate-limits or removes chosen Debug.Log lines in the game by rewriting the IL of the methods
 * that print them. Awake binds a master switch, a list of enabled group numbers and a frame
 * cooldown per group, and copies each cooldown into a static field before any hook is registered.
 * Each hook finds an ldstr with an exact text and turns the instructions that build and log that
 * message into Nop. Unless the cooldown is 0, it then inserts a delegate that rebuilds the message
 * and logs it at most once per cooldown. The last-logged frames sit in static fields shared by
 * every instance of the patched type.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using UnityEngine;
using GameNetcodeStuff;
using UnityEngine.Rendering;
using System.Linq;
using MonoMod;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Collections.Generic;
using MonoMod.Cil;
using UnityEngine.AI;
using MonoMod.RuntimeDetour;
using MonoMod.Utils;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace bunny {
    /// <summary>
    /// Entry point of the add-on. All hooks are registered once in Awake, so changes to the
    /// settings take effect only after the game restarts.
    /// </summary>
    [BepInPlugin("4902.No_Console_Spam", "No_Console_Spam", "1.0.0")]
    public class no_console_spam : BaseUnityPlugin {
        /// <summary>
        /// Master switch. When false, no IL hook is registered, and every method runs as in the
        /// unmodified game.
        /// </summary>
        static ConfigEntry<bool> modEnabled;
        /// <summary>
        /// Slot 0 is never bound. Index n holds the setting for cooldown group n, so the numbers
        /// here match the "NN_cooldown" keys and the cd_NN fields.
        /// </summary>
        static ConfigEntry<uint>[] cfg = new ConfigEntry<uint>[35]; static ConfigEntry<string> cdlist;

        /// <summary>
        /// One array per group that patches several strings. Each slot stores the frame on which
        /// its string last logged, so strings in the same group share one cooldown length but run
        /// independent timers. An array's length must cover every slot its hook writes: _22 has 15
        /// slots because bushwolf_update and bushwolf_big together use indices 0 through 14.
        /// </summary>
        public static int[] _3 = new int[2]; public static int[] _5 = new int[4]; public static int[] _7 = new int[2]; public static int[] _8 = new int[2]; public static int[] _10 = new int[7]; public static int[] _12 = new int[9]; public static int[] _13 = new int[9]; public static int[] _15 = new int[6]; public static int[] _16 = new int[2]; public static int[] _17 = new int[2]; public static int[] _19 = new int[5]; public static int[] _21 = new int[3]; public static int[] _22 = new int[15]; public static int[] _23 = new int[11]; public static int[] _24 = new int[2]; public static int[] _25 = new int[6]; public static int[] _32 = new int[4]; public static int[] _33 = new int[2];

        /// <summary>
        /// Cooldown lengths copied from the settings once in Awake. The hook methods read these at
        /// patch time to decide whether to emit the logging delegate at all. The delegates read
        /// them again at run time.
        /// </summary>
        static uint cd_01; static uint cd_02; static uint cd_03; static uint cd_04; static uint cd_05; static uint cd_06; static uint cd_07; static uint cd_08; static uint cd_09; static uint cd_10; static uint cd_11; static uint cd_12; static uint cd_13; static uint cd_14; static uint cd_15; static uint cd_16; static uint cd_17; static uint cd_18; static uint cd_19; static uint cd_20; static uint cd_21; static uint cd_22; static uint cd_23; static uint cd_24; static uint cd_25; static uint cd_26; static uint cd_27; static uint cd_28; static uint cd_29; static uint cd_30; static uint cd_31; static uint cd_32; static uint cd_33; static uint cd_34;

        /// <summary>
        /// Last-logged frame for groups that patch a single string. All start at 0, so a string
        /// stays silent until Time.frameCount reaches its cooldown. For example, with a cooldown of
        /// 180, a call on frame 100 gives 100 - 0 = 100 &lt; 180, and nothing is logged.
        /// </summary>
        public static int _1; public static int _2; public static int _4; public static int _6; public static int _9; public static int _11; public static int _14; public static int _18; public static int _20; public static int _26; public static int _27; public static int _28; public static int _29; public static int _30; public static int _31; public static int _34;

        /// <summary>
        /// Shared help text for the per-group settings. "single" is used where a group covers one
        /// string and "multiple" where it covers several.
        /// </summary>
        void Awake() { var single = "number of frames this string should be on cooldown for after being logged. set to 0 to disable the string completely"; var multiple = "number of frames these strings should be on cooldown for after being logged. set to 0 to disable the strings completely";

            // All settings share the section name "#", so they sit together in one block of the
            // config file. The master switch is read only after every numbered setting has been
            // bound, so each cooldown entry is bound whether or not the switch is on. Turning the
            // switch off therefore skips only the hook registration further down, not the binding
            // or the caching into the cd_NN fields.
            modEnabled = Config.Bind("#",
            "enabled",
            true,
            "whether this mod should be enabled or not" +
            "\ndefault cooldown values are assuming 60 frames per second, with higher or lower fps you may want to adjust the values");

            // Each group number is matched with string.Contains. A group is patched only if its
            // two-digit number appears somewhere in this text, and the braces and commas are not
            // parsed.
            cdlist = Config.Bind("#",
            "cd_list",
            "{01,02,03,04,05,06,07,08,09,10,11,12,13,14,15,16,17,18,19,20,21,22,23,24,25,26,27,28,29,30,31,32,33,34}",
            "if you want to disable individual cooldowns, or if you want to see a variable in a string that the original string would've had (like cd_04), you can disable the cooldown related to that string with this option, which will prevent the transpiler/il from modifying those cooldowns related strings and will be the same as vanilla. to remove a cooldown remove its number from this configs string");

            // Each group follows the same pattern. It binds the setting with a default in frames,
            // then caches the value in the matching cd_NN field. A value of 0 means the string is
            // removed entirely rather than logged every frame.
            cfg[1] = Config.Bind("#",
            "01_cooldown",
            (uint)180, "[average velocity]\n" + single + "\nconditions: while using the jetpack or while flower snakes are lifting the player\nfrequency: every frame\n(PlayerControllerB.Update)\n\"Average velocity: {0}\"");
            // The hooks and their delegates read cd_01, never cfg[1], so the cooldown is fixed by
            // this copy. A change to cfg[1].Value made later in the session does not reach the
            // running cooldown. Because the setting is a uint it cannot hold a negative number,
            // and 0 is the only value that changes behavior rather than length: it removes the
            // string instead of limiting it.
            cd_01 = cfg[1].Value;

            // The (uint) cast makes the generic Bind infer uint. Without it the literal would be
            // an int, and the returned entry could not be stored in the ConfigEntry<uint> array.
            // The default of 480 frames is 8 seconds at 60 frames per second but only about 3.3
            // seconds at 144. This is why the master switch's help text tells users to adjust the
            // values for other frame rates.
            cfg[2] = Config.Bind("#",
            "02_cooldown",
            (uint)480,"[targetable a]\n" + single + "\nconditions: roughly when certain enemies check if the player is targetable while they're in the ship\nfrequency: every frame (per enemy)\n(EnemyAI.PlayerIsTargetable)\n\"Targetable A\"");
            cd_02 = cfg[2].Value;

            // One setting covers both destination strings of EnemyAI.Update. The help text lists
            // exactly the strings that enemy_update matches, and each of them gets one slot of _3.
            // A string added to a group needs a new branch in the hook and a larger array, as well
            // as a line in this text.
            cfg[3] = Config.Bind("#",
            "03_cooldown",
            (uint)480, "[set destination a/b]\n" + multiple + "\nconditions: roughly when an enemy sees a player and is going towards them\nfrequency: every frame (per enemy)\n(EnemyAI.Update)\n\"Set destination to target player A\"\n\"Set destination to target player B\"");
            cd_03 = cfg[3].Value;

            cfg[4] = Config.Bind("#",
            "04_cooldown",
            (uint)60, "[level timer]\n" + single + "\nconditions: during the xp increase/decrease animation after the end of a round\nfrequency: every frame for a short duration\n(HUDManager.SetPlayerLevelSmoothly)\n\"Level up timer: {0}\"");
            cd_04 = cfg[4].Value;

            // The four strings listed here correspond to the four branches in snake and the four
            // slots of _5. With the default of 600, each of them can log at most once every 10
            // seconds at 60 frames per second, however many flower snakes are running their AI
            // interval.
            cfg[5] = Config.Bind("#",
            "05_cooldown",
            (uint)600, "[fs 1-4]\n" + multiple + "\nconditions: flower snakes existing during a round\nfrequency: every few frames (per flower snake)\n(FlowerSnakeEnemy.DoAIInterval)\n\"FS 1\"\n\"FS 2\"\n\"FS 3\"\n\"FS 4\"");
            cd_05 = cfg[5].Value;

            // A worked case for the default of 180. While a player waits to respawn in orbit, the
            // line can come every frame, which is 60 lines a second at 60 frames per second. With
            // this cooldown it becomes one line every 3 seconds, because the timer _6 lets a call
            // through only when 180 frames have passed since the last logged one.
            cfg[6] = Config.Bind("#",
            "06_cooldown",
            (uint)180, "[called teleport function]\n" + single + "\nconditions: anytime TeleportPlayer() is called, most notably while the player is waiting to be respawned while in orbit it will log every frame\nfrequency: either infrequently or every frame\n(PlayerControllerB.TeleportPlayer)\n\"Called teleport function on (player)\"");
            cd_06 = cfg[6].Value;

            cfg[7] = Config.Bind("#",
            "07_cooldown",
            (uint)60, "[company desk timer]\n" + multiple + "\nconditions: while host and while the desk door is open\nfrequency: every frame for a short duration\n(DepositItemsDesk.Update)\n\"Desk: Waiting to grab the items on the desk; {0}\"\n\"Desk: no objects on counter, waiting with door open; {0}\"");
            cd_07 = cfg[7].Value;

            cfg[8] = Config.Bind("#",
            "08_cooldown",
            (uint)600, "[shower]\n" + multiple + "\nconditions: while the shower is on and there is spray paint anywhere, and while the shower is on and spray paint is on a player\nfrequency: every frame\n(ShowerTrigger.Update)\n\"Shower is running with players inside!\"\n\"spray decal #{0} found as child of {1}\"");
            cd_08 = cfg[8].Value;

            cfg[9] = Config.Bind("#",
            "09_cooldown",
            (uint)180, "[agent speed]\n" + single + "\nconditions: while a giant was chasing a player and then lost sight of the player\nfrequency: every frame for maybe a short duration\n(ForestGiantAI.Update)\n\"agent speed: {0}\"");
            cd_09 = cfg[9].Value;

            // A default of 0 still registers pcb_secondary whenever "10" appears in cd_list. The
            // hook then nops each of the seven strings and emits nothing in their place. Leaving
            // "10" out of cd_list keeps the game's own lines instead, so a cooldown of 0 and an
            // omitted number give opposite results.
            cfg[10] = Config.Bind("#",
            "10_cooldown",
            (uint)0,"[secondary use a-g]\n" + multiple + "\nconditions: anytime the key that the item secondary use keybind is set to is pressed\nfrequency: up to 7 strings once per press\n(PlayerControllerB.ItemSecondaryUse_performed)\n\"secondary use A\"\n\"secondary use B\"\n\"secondary use C\"\n\"secondary use D\"\n\"secondary use E\"\n\"secondary use F\"\n\"secondary use G\"");
            cd_10 = cfg[10].Value;

            cfg[11] = Config.Bind("#",
            "11_cooldown",
            (uint)1, "[player leave web]\n" + single + "\nconditions: when a player leaves a web or other stuff like going through an entrance\nfrequency: once per web, so with 10 webs it would log 10 lines in 1 frame. cooldown doesn't need to be anything above 1\n(SandSpiderWebTrap.PlayerLeaveWeb)\n\"Player leave web called\"");
            cd_11 = cfg[11].Value;

            cfg[12] = Config.Bind("#",
            "12_cooldown",
            (uint)240, "[zapgun]\n" + multiple + "\nconditions: activating the zap gun and or zapping something\nfrequency: some strings (multiple times) on each activation and 1 string logged every frame while zapping something\n(PatcherTool.ScanGun)\n\"Scan A\"\n\"Scan B\"\n\"Got shockable transform name :\"\n\"Zap gun light off!!!\"\n(PatcherTool.GunMeetsConditionsToShock)\n\"Target position: {0}\"\n\"Gun not meeting conditions to zap; {0}; {1}; {2}\"\n(PatcherTool.ItemActivate)\n\"Stop shocking gun\"\n\"Start scanning gun\"\n\"Use patcher tool\"");
            cd_12 = cfg[12].Value;

            cfg[13] = Config.Bind("#",
            "13_cooldown",
            (uint)240, "[walkie]\n" + multiple + "\nconditions: using the walkie\nfrequency: some strings on each activation\n(WalkieTalkie.SetLocalClientSpeaking)\n\"Set local client speaking on walkie talkie: {0}\"\n(WalkieTalkie.SendWalkieTalkieStartTransmissionSFX)\n\"Walkie talkie A\"\n\"Walkie talkie #{0} {1} B\"\n\"is walkie being used: {0}\"\n\"Walkie talkie #{0} {1} C\"\n(WalkieTalkie.PlayerIsHoldingAnotherWalkieTalkie)\n\"False A\"\n\"False B\"\n\"False C\"\n\"{0}\"");
            cd_13 = cfg[13].Value;

            cfg[14] = Config.Bind("#",
            "14_cooldown",
            (uint)300, "[loud horn]\n" + single + "\nconditions: holding the cord\nfrequency: every frame\n(ShipAlarmCord.HoldCordDown)\n\"HOLD horn local client called\"");
            cd_14 = cfg[14].Value;

            cfg[15] = Config.Bind("#",
            "15_cooldown",
            (uint)480, "[mouth dog]\n" + multiple + "\nconditions: dog hearing noise\nfrequency: some strings initially and 1 string logged maybe every frame if hearing continuous noise\n(MouthDogAI.DetectNoise)\n\"dog '{0}': Heard noise! Distance: {1} meters\"\n(MouthDogAI.EnrageDogOnLocalClient)\n\"Mouth dog targetPos 1: {0}; distanceToNoise: {1}\"\n\"Mouth dog targetPos 2: {0}\"\n\"Dog lastheardnoisePosition: {0}\"\n(MouthDogAI.ReactToOtherDogHowl)\n\"Setting lastHeardNoisePosition to {0}\"\n(MouthDogAI.EndLungeClientRpc)\n\"Ending lunge\"");
            cd_15 = cfg[15].Value;

            cfg[16] = Config.Bind("#",
            "16_cooldown",
            (uint)600,"[behaviour state]\n" + multiple + "\nconditions: when an enemy changes behaviour state\nfrequency: not common per enemy, however since every enemy can log this it can end up being alot\n(EnemyAI.SwitchToBehaviourStateOnLocalClient)\n\"Current behaviour state: {0}\"\n\"CHANGING BEHAVIOUR STATE!!! to {0}\"");
            cd_16 = cfg[16].Value;

            cfg[17] = Config.Bind("#",
            "17_cooldown",
            (uint)180, "[hoarder bug]\n" + multiple + "\nconditions: when a hoarder bug finds an item\nfrequency: every frame for maybe a short duration\n(HoarderBugAI.SetGoTowardsTargetObject)\n\": Setting target object and going towards it.\"\n\": i found an object but cannot reach it (or it has been taken by another bug):\"");
            cd_17 = cfg[17].Value;

            cfg[18] = Config.Bind("#",
            "18_cooldown",
            (uint)300, "[random nav]\n" + single + "\nconditions: when some enemies search for a position on the map\nfrequency: usually low\n(RoundManager.GetRandomNavMeshPositionInRadius)\n\"Unable to get random nav mesh position in radius! Returning old pos\"");
            cd_18 = cfg[18].Value;

            cfg[19] = Config.Bind("#",
            "19_cooldown",
            (uint)480, "[quicksand]\n" + multiple + "\nconditions: interacting with quicksand, can also be triggered by enemies\nfrequency: every frame for a short duration\n(QuicksandTrigger.OnTriggerStay)\n\"Set local player to sinking!\"\n(QuicksandTrigger.OnExit)\n\"Quicksand is not sinking local player!\"\n\"Quicksand is sinking local player!\"\n\"Quicksand is sinking local player! B\"\n\"Quicksand is sinking local player! C\"");
            cd_19 = cfg[19].Value;

            cfg[20] = Config.Bind("#",
            "20_cooldown",
            (uint)180, "[not targetable]\n" + single + "\nconditions: player not being targetable while trying to be hit by an enemy (most commonly while invincable)\nfrequency: every frame for maybe a short duration\n(EnemyAI.MeetsStandardPlayerCollisionConditions)\n\"Player is not targetable\"");
            cd_20 = cfg[20].Value;

            cfg[21] = Config.Bind("#",
            "21_cooldown",
            (uint)300, "[masked]\n" + multiple + "\nconditions: masked detecting noise\nfrequency: every few frames (per masked)\n(MaskedPlayerEnemy.DetectNoise)\n\"Noise heard relative loudness: {0}\"\n\"Can't hear noise reason A\"\n\"Can't hear noise reason B\"");
            cd_21 = cfg[21].Value;

            cfg[22] = Config.Bind("#",
            "22_cooldown",
            (uint)600, "[fox]\n" + multiple + "\nconditions: fox existing during a round\nfrequency: every frame\n(BushWolfEnemy.Update)\n\"Fox spotted meter: {0}\"\n\"Fox A\"\n\"Fox B\"\n\"Fox C; {0}; {1}\"\n\"Fox D\"\n\"Fox E\"\n\"Fox F\"\n\"Fox G\"\n\"Fox H\"\n\"Fox I\"\n\"Fox J\"\n(BushWolfEnemy.GetBiggestWeedPatch)\n\"Bush wolf: No game objects found with spore tag; cancelling\"\n\"{0}: Mold spore {1} at {2} surrounded by {3}\"\n\"Bush wolf: Most surrounding spores is {0}\"\n\"Bush wolf: All spores found were lone spores; cancelling\"");
            cd_22 = cfg[22].Value;

            // The help text lists ten strings for this group, but bush_generate also matches
            // "Adding mold to previously destroyed mold" and logs it under cd_23 in slot 7.
            // Together with the two bush_destroy strings, the hooks use eleven slots, and that is
            // the length of _23.
            cfg[23] = Config.Bind("#",
            "23_cooldown",
            (uint)180, "[bush]\n" + multiple + "\nconditions: using spray on bushes or loading a level\nfrequency: every frame for a short duration\n(MoldSpreadManager.DestroyMoldAtPosition)\n\"weeds found at pos {0}: {1}\"\n\"Index: {0}\"\n(MoldSpreadManager.GenerateMold)\n\"Mold iteration {0}\"\n\"Spore duplication count: {0}\"\n\"Mold #{0} of it#{1} pos: {2} ; {3}\"\n\"previousSpores[{0}]: pos {1}, marked {2}\"\n\"{0}; {1}; too close?: {2}\"\n\"Spore #{0} of iteration #{1} marked for deletion; \\n found spore position?: {2}; \\n stemmed from destroyed spore?: {3}; \\n too close to other?: {4}\"\n\"Added spore\"\n\"Growing back mold at index {0}\"");
            cd_23 = cfg[23].Value;

            cfg[24] = Config.Bind("#",
            "24_cooldown",
            (uint)0, "[hold interact]\n" + multiple + "\nconditions: interacting with any hold interact\nfrequency: every frame\n(InteractTrigger.HoldInteractNotFilled)\n\"{0}; {1}\"\n\"Set on interact early\"");
            cd_24 = cfg[24].Value;

            cfg[25] = Config.Bind("#",
            "25_cooldown",
            (uint)180, "[truck]\n" + multiple + "\nconditions: spawning truck, using magnet, collecting items with the truck, collide audio playing\nfrequency: some strings multiple times\n(VehicleController.CollectItemsInTruck)\n\"Collect items in truck A\"\n\"Collect items in truck B; {0}\"\n\"Collect items in truck C; {0}\"\n\"{0}; {1}; {2}\"\n\"Magneted? : {0}\"\n(VehicleController.PlayCollisionAudio)\n\"Play collision audio with type {0} A\"");
            cd_25 = cfg[25].Value;

            cfg[26] = Config.Bind("#",
            "26_cooldown",
            (uint)300, "[ropes]\n" + single + "\nconditions: bought cruiser arriving\nfrequency: every frame for a short duration\n(ItemDropship.Update)\n\"Setting position of ropes\"");
            cd_26 = cfg[26].Value;

            cfg[27] = Config.Bind("#",
            "27_cooldown",
            (uint)480, "[cavedweller]\n" + single + "\nconditions: cavedweller being near a player\nfrequency: every frame\n(CaveDwellerAI.BabyUpdate)\n\"Following player, like meter: {0}; decreasing loneliness by {1} * Time.deltaTime\"");
            cd_27 = cfg[27].Value;

            cfg[28] = Config.Bind("#",
            "28_cooldown",
            (uint)300, "[grabinvalidated]\n" + single + "\nconditions: waiting for a grabbed item to be validated\nfrequency: depends on the connection, if laggy then can be every frame\n(PlayerControllerB.GrabObject)\n\"grabInvalidated: {0}\"");
            cd_28 = cfg[28].Value;

            cfg[29] = Config.Bind("#",
            "29_cooldown",
            (uint)600, "[physics region]\n" + single + "\nconditions: being in cruiser and probably other stuff\nfrequency: every frame\n(PlayerPhysicsRegion.OnTriggerStay)\n\"Got player in physics region: {0}\"");
            cd_29 = cfg[29].Value;

            cfg[30] = Config.Bind("#",
            "30_cooldown",
            (uint)0, "[item meshes]\n" + single + "\nconditions: picking up or dropping certain items\nfrequency: once each time\n(GrabbableObject.EnableItemMeshes)\n\"DISABLING/ENABLING SKINNEDMESH:\"");
            cd_30 = cfg[30].Value;

            cfg[31] = Config.Bind("#",
            "31_cooldown",
            (uint)600, "[weedkiller]\n" + single + "\nconditions: spraying weed killer\nfrequency: every frame\n(SprayPaintItem)\n\"Spraying, depleting tank\"");
            cd_31 = cfg[31].Value;

            cfg[32] = Config.Bind("#",
            "32_cooldown",
            (uint)600, "[spraypaint]\n" + multiple + "\nconditions: spraying spray paint or weed killer\nfrequency: two lines each activation\n(SprayPaintItem)\n\"Start using spray\"\n\"Spray empty\"\n\"Spray not empty\"\n\"Stop using spray\"");
            cd_32 = cfg[32].Value;

            cfg[33] = Config.Bind("#",
            "33_cooldown",
            (uint)480, "[flashlight]\n" + multiple + "\nconditions: another player using a flashlight\nfrequency: two lines each activation\n(FlashlightItem)\n\"Flashlight click. playerheldby null?: {0}\"\n\"Flashlight being disabled or enabled: {0}\"");
            cd_33 = cfg[33].Value;

            cfg[34] = Config.Bind("#",
            "34_cooldown",
            (uint)480, "[item being used]\n" + single + "\nconditions: another player using an item\nfrequency: one line each activation\n(GrabbableObject)\n\"Is being used set to {0} by RPC\"");
            // cd_34 is the last cooldown to be cached. Every cd_NN field that a hook reads is
            // therefore set before the registration block below runs. Moving any binding after
            // that block would leave its field at 0 when its hook runs, and that hook would then
            // remove its strings instead of limiting them.
            cd_34 = cfg[34].Value;

            // Hooks are added only when the add-on is enabled. A group whose number is missing
            // from cd_list is never patched, so its strings log exactly as in the unmodified game.
            if (modEnabled.Value) {
                // Subscribing to a generated IL event applies the manipulator to the game method
                // at once. pcb_update therefore runs here, inside Awake, and reads cd_01 as it was
                // just cached.
                if (cdlist.Value.Contains("01")) IL.GameNetcodeStuff.PlayerControllerB.Update += pcb_update;
                if (cdlist.Value.Contains("02")) IL.EnemyAI.PlayerIsTargetable += enemy_target;
                // The test is a plain substring search on the whole text. In the default list, the
                // commas keep the two-digit numbers apart, so "01" occurs only where group 01 is
                // listed. Written without separators, "{0102}" contains "01", "10" and "02", and
                // it would enable group 10 as well.
                if (cdlist.Value.Contains("03")) IL.EnemyAI.Update += enemy_update;
                // SetPlayerLevelSmoothly is an iterator or async method, so its body lives in a
                // compiler-generated state machine. GetStateMachineTarget resolves that MoveNext
                // method, and the ILHook is placed on it. Hooking the outer method would not reach
                // the log call.
                if (cdlist.Value.Contains("04")) new ILHook(typeof(HUDManager).GetMethod("SetPlayerLevelSmoothly", BindingFlags.NonPublic | BindingFlags.Instance).GetStateMachineTarget(), level);
                if (cdlist.Value.Contains("05")) IL.FlowerSnakeEnemy.DoAIInterval += snake;
                if (cdlist.Value.Contains("06")) IL.GameNetcodeStuff.PlayerControllerB.TeleportPlayer += pcb_teleport;
                if (cdlist.Value.Contains("07")) IL.DepositItemsDesk.Update += desk;
                if (cdlist.Value.Contains("08")) IL.ShowerTrigger.Update += shower;
                if (cdlist.Value.Contains("09")) IL.ForestGiantAI.Update += giant;
                if (cdlist.Value.Contains("10")) IL.GameNetcodeStuff.PlayerControllerB.ItemSecondaryUse_performed += pcb_secondary;
                if (cdlist.Value.Contains("11")) IL.SandSpiderWebTrap.PlayerLeaveWeb += spider;
                // ScanGun has its body in a state machine, like SetPlayerLevelSmoothly, so it
                // needs a direct ILHook on the MoveNext target. The other two PatcherTool methods
                // use the regular IL events.
                if (cdlist.Value.Contains("12")) { new ILHook(typeof(PatcherTool).GetMethod("ScanGun", BindingFlags.NonPublic | BindingFlags.Instance).GetStateMachineTarget(), patch_1); IL.PatcherTool.GunMeetsConditionsToShock += patch_2; IL.PatcherTool.ItemActivate += patch_3; }
                // The walkie hooks divide _13 among themselves in the same way. radio_1 writes
                // slot 0, radio_2 writes slots 1 to 4 and radio_3 writes slots 5 to 8. That is
                // nine slots, which is the length of _13.
                if (cdlist.Value.Contains("13")) { IL.WalkieTalkie.SetLocalClientSpeaking += radio_1; IL.WalkieTalkie.SendWalkieTalkieStartTransmissionSFX += radio_2; IL.WalkieTalkie.PlayerIsHoldingAnotherWalkieTalkie += radio_3; }
                if (cdlist.Value.Contains("14")) IL.ShipAlarmCord.HoldCordDown += cord;
                // The four dog hooks share cd_15. dog_1 writes slot 0 of _15, dog_2 writes slots 1
                // to 3, dog_3 writes 4 and dog_4 writes 5. The six slots match the array length.
                if (cdlist.Value.Contains("15")) { IL.MouthDogAI.DetectNoise += dog_1; IL.MouthDogAI.EnrageDogOnLocalClient += dog_2; IL.MouthDogAI.ReactToOtherDogHowl += dog_3; IL.MouthDogAI.EndLungeClientRpc += dog_4; }
                if (cdlist.Value.Contains("16")) IL.EnemyAI.SwitchToBehaviourStateOnLocalClient += enemy_behaviour;
                if (cdlist.Value.Contains("17")) IL.HoarderBugAI.SetGoTowardsTargetObject += hoarder;
                if (cdlist.Value.Contains("18")) IL.RoundManager.GetRandomNavMeshPositionInRadius += random_nav;
                // sand_1 writes slot 0 of _19 and sand_2 writes slots 1 to 4, so the five
                // quicksand strings fill the five slots of _19.
                if (cdlist.Value.Contains("19")) { IL.QuicksandTrigger.OnTriggerStay += sand_1; IL.QuicksandTrigger.OnExit += sand_2; }
                if (cdlist.Value.Contains("20")) IL.EnemyAI.MeetsStandardPlayerCollisionConditions += enemy_not_targetable;
                if (cdlist.Value.Contains("21")) IL.MaskedPlayerEnemy.DetectNoise += masked;
                if (cdlist.Value.Contains("22")) { IL.BushWolfEnemy.Update += bushwolf_update; IL.BushWolfEnemy.GetBiggestWeedPatch += bushwolf_big; }
                // bush_destroy writes slots 0 and 1 of _23, and bush_generate writes slots 2 to
                // 10. Both methods belong to MoldSpreadManager, and both read cd_23.
                if (cdlist.Value.Contains("23")) { IL.MoldSpreadManager.DestroyMoldAtPosition += bush_destroy; IL.MoldSpreadManager.GenerateMold += bush_generate; }
                if (cdlist.Value.Contains("24")) IL.InteractTrigger.HoldInteractNotFilled += hold_interact;
                // truck_collect writes slots 0 to 4 of _25, and truck_audio writes slot 5. Both
                // VehicleController methods are patched together or not at all.
                if (cdlist.Value.Contains("25")) { IL.VehicleController.CollectItemsInTruck += truck_collect; IL.VehicleController.PlayCollisionAudio += truck_audio; }
                if (cdlist.Value.Contains("26")) IL.ItemDropship.Update += ropes;
                if (cdlist.Value.Contains("27")) IL.CaveDwellerAI.BabyUpdate += cavedweller;
                // GrabObject is hooked through its state machine target as well. This is why grab
                // reads the player through a local variable instead of through the method's own
                // this argument.
                if (cdlist.Value.Contains("28")) new ILHook(typeof(PlayerControllerB).GetMethod("GrabObject", BindingFlags.NonPublic | BindingFlags.Instance).GetStateMachineTarget(), grab);
                if (cdlist.Value.Contains("29")) IL.PlayerPhysicsRegion.OnTriggerStay += physics;
                if (cdlist.Value.Contains("30")) IL.GrabbableObject.EnableItemMeshes += item_meshes;
                // Groups 31 and 32 both patch SprayPaintItem, but in different methods: LateUpdate
                // here and ItemActivate on the next line. Either number can be left out of cd_list
                // without changing the other. Group 31 also has its own single timer _31, while
                // group 32 uses the array _32.
                if (cdlist.Value.Contains("31")) IL.SprayPaintItem.LateUpdate += spray_1;
                if (cdlist.Value.Contains("32")) IL.SprayPaintItem.ItemActivate += spray_2;
                if (cdlist.Value.Contains("33")) IL.FlashlightItem.SwitchFlashlight += flashlight;
                if (cdlist.Value.Contains("34")) IL.GrabbableObject.ActivateItemClientRpc += item_used;
            }
        }

        

        /// <summary>
        /// Replaces the "Average velocity" log in PlayerControllerB.Update with a rate-limited
        /// copy. The six instructions from the ldstr onward are the string load, the argument
        /// loads, the formatting call and the Debug.Log call. Turning them into Nop keeps the
        /// instruction objects in place, so branch targets and exception ranges that point at them
        /// stay valid.
        /// </summary>
        private static void pcb_update(ILContext il) {
            // The cursor only decides where new instructions are inserted, while the nopping below
            // edits il.Instrs directly. Opcodes are changed in place and no instruction is added
            // or removed by the nop loop. So cursor.Index names the same instruction whether it is
            // set before or after that loop.
            var cursor = new ILCursor(il);
            // The loop reads il.Instrs.Count on every pass because emitting adds instructions. The
            // matched ldstr has already become a Nop by the time the scan passes it again, so it
            // cannot match a second time.
            for (int i = 0; i < il.Instrs.Count; i++) {
                // For an ldstr, Operand.ToString() returns the literal itself, so this is an
                // exact, case-sensitive comparison. If the game's text differs by even one
                // character, nothing matches and nothing is nopped. The original line then keeps
                // logging every frame.
                if (il.Instrs[i].OpCode == OpCodes.Ldstr && il.Instrs[i].Operand.ToString() == "Average velocity: {0}") {
                    // The cursor sits on the ldstr, so the emitted code goes in before the nopped
                    // block.
                    cursor.Index = i;
                    // The count of 6 must equal the exact number of instructions the game uses for
                    // this log statement. Too few leaves values on the evaluation stack, and too
                    // many removes unrelated game code.
                    for (var j = 0; j < 6; j++) {
                        il.Instrs[i + j].OpCode = OpCodes.Nop;
                    }
                    // With a cooldown of 0, the original call is nopped and nothing is emitted,
                    // which hides the string completely. The loop then continues scanning, but no
                    // other instruction can match.
                    if (cd_01 != 0) {
                        // Update is an instance method, so argument 0 is the PlayerControllerB
                        // that is running. The delegate call pops the value that Ldarg_0 pushes.
                        // The evaluation stack is therefore the same when execution reaches the
                        // nopped block as it was before the inserted code.
                        cursor.Emit(OpCodes.Ldarg_0);
                        // The instance is pushed with Ldarg_0 and passed in, so the value can be
                        // read only when the cooldown allows a log. The game formats the string on
                        // every frame, while this copy formats it at most once per cooldown.
                        cursor.EmitDelegate<Action<PlayerControllerB>>((PlayerControllerB self) => {
                            // Time.frameCount is an int and cd_01 is a uint, so C# compares them
                            // as long values. The subtraction therefore cannot be misread as a
                            // large unsigned number. For example, with frameCount 500, _1 at 400
                            // and a cooldown of 180, 100 < 180, so the call returns without
                            // logging.
                            if (Time.frameCount - _1 < cd_01) return;
                            // The frame is stamped before logging so that the suffix can show it.
                            // With a cooldown of 180, a log on frame 600 sets _1 to 600. Frames
                            // 601 to 779 then return early, because their difference stays below
                            // 180, and frame 780 logs again.
                            _1 = Time.frameCount;
                            // The suffix " [NCS:cooldown-frame]" marks lines that passed through
                            // this limiter and shows the frame they were logged on.
                            Debug.Log("Average velocity: " + self.averageVelocity + " [NCS:" + cd_01 + "-" + _1 + "]");
                        });
                        // Breaking here stops the scan at the first occurrence. Any later ldstr
                        // with the same text in Update is left as it is in the game.
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Limits the constant "Targetable A" line in EnemyAI.PlayerIsTargetable. Every enemy
        /// shares the single timer _2. With a cooldown of 480, twenty enemies checking every frame
        /// still give one line per 480 frames in total, not one line per enemy.
        /// </summary>
        private static void enemy_target(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr && il.Instrs[i].Operand.ToString() == "Targetable A") {
                    cursor.Index = i;
                    // The two instructions are the ldstr and the Debug.Log call that consumes it.
                    // They are nopped as a pair. Nopping only the call would leave the string on
                    // the evaluation stack.
                    for (var j = 0; j < 2; j++) {
                        il.Instrs[i + j].OpCode = OpCodes.Nop;
                    }
                    if (cd_02 != 0) {
                        // The delegate is placed before the nopped pair. It takes no arguments and
                        // returns nothing, so the stack is the same whether it sits before or
                        // after the pair.
                        cursor.EmitDelegate<Action>(() => {
                            if (Time.frameCount - _2 < cd_02) return;
                            _2 = Time.frameCount;
                            // The output has the form "Targetable A [NCS:480-2400]". The first
                            // number is cd_02 and the second is the frame that was just stored in
                            // _2.
                            Debug.Log("Targetable A" + " [NCS:" + cd_02 + "-" + _2 + "]");
                        });
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Both strings here share cd_03 but keep separate timers in _3[0] and _3[1], so one string
        /// logging does not hold back the other. The loop does not break, because it has to find
        /// both strings.
        /// </summary>
        private static void enemy_update(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                // Testing the opcode first matters here. Instructions such as ldarg or ret have a
                // null operand, and calling ToString on it would throw. The single-string hooks
                // get the same protection from the short-circuiting && in their one condition.
                if (il.Instrs[i].OpCode == OpCodes.Ldstr) {
                    if (il.Instrs[i].Operand.ToString() == "Set destination to target player A") {
                        // Each branch sets cursor.Index again. The emit in an earlier branch left
                        // the cursor just after the instructions it inserted, not at this match.
                        cursor.Index = i;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_03 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                // Strings A and B read the same cd_03 but different slots. With a
                                // cooldown of 480, if A logs on frame 1000 and B on frame 1010, A
                                // stays silent until frame 1480 and B until frame 1490.
                                if (Time.frameCount - _3[0] < cd_03) return;
                                _3[0] = Time.frameCount;
                                Debug.Log("Set destination to target player A" + " [NCS:" + cd_03 + "-" + _3[0] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Set destination to target player B") {
                        cursor.Index = i;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_03 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _3[1] < cd_03) return;
                                _3[1] = Time.frameCount;
                                Debug.Log("Set destination to target player B" + " [NCS:" + cd_03 + "-" + _3[1] + "]");
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The cursor is placed after the 8 nopped instructions, so the new code runs after the
        /// removed block rather than before it. The logged text uses the fixed placeholder
        /// "(timer)" instead of the value.
        /// </summary>
        private static void level(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr && il.Instrs[i].Operand.ToString() == "Level up timer: {0}") {
                    // Setting the index before the nop loop is fine, because that loop only
                    // replaces opcodes. i + 8 still names the first instruction after the block
                    // once the loop has run.
                    cursor.Index = i + 8;
                    for (int j = 0; j < 8; j++) {
                        il.Instrs[i + j].OpCode = OpCodes.Nop;
                    }
                    if (cd_04 != 0) {
                        // No value is loaded for this delegate, so it takes no arguments and
                        // leaves the stack as the nopped block left it. Each call on a new frame
                        // past the cooldown produces one line, however often the level animation
                        // resumes.
                        cursor.EmitDelegate<Action>(() => {
                            if (Time.frameCount - _4 < cd_04) return;
                            _4 = Time.frameCount;
                            Debug.Log("Level up timer: (timer) [NCS:" + cd_04 + "-" + _4 + "]");
                        });
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// In the hooks that set the cursor to i + 2, the two nopped instructions are the string
        /// load and the Debug.Log call. The delegate is inserted right after them and takes no
        /// arguments, because the message is constant.
        /// </summary>
        private static void snake(ILContext il) {
            var cursor = new ILCursor(il);
            // The four branches map FS 1 to FS 4 onto _5[0] to _5[3]. Matching uses equality
            // rather than a prefix test, so each text reaches only its own branch.
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr) {
                    if (il.Instrs[i].Operand.ToString() == "FS 1") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_05 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                // All flower snakes share each slot. With a cooldown of 600,
                                // suppose one snake logs FS 1 on frame 1000 and another reaches FS
                                // 1 on frame 1003. The second call returns, because 3 is below
                                // 600.
                                if (Time.frameCount - _5[0] < cd_05) return;
                                _5[0] = Time.frameCount;
                                Debug.Log("FS 1" + " [NCS:" + cd_05 + "-" + _5[0] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "FS 2") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_05 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _5[1] < cd_05) return;
                                _5[1] = Time.frameCount;
                                Debug.Log("FS 2" + " [NCS:" + cd_05 + "-" + _5[1] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "FS 3") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_05 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _5[2] < cd_05) return;
                                _5[2] = Time.frameCount;
                                Debug.Log("FS 3" + " [NCS:" + cd_05 + "-" + _5[2] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "FS 4") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_05 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _5[3] < cd_05) return;
                                _5[3] = Time.frameCount;
                                Debug.Log("FS 4" + " [NCS:" + cd_05 + "-" + _5[3] + "]");
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The game concatenates the player's name onto this string instead of formatting it, so
        /// the match uses the bare prefix with its trailing space.
        /// </summary>
        private static void pcb_teleport(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr && il.Instrs[i].Operand.ToString() == "Called teleport function on ") {
                    cursor.Index = i;
                    // The six nopped instructions cover the prefix, the name lookup, the
                    // concatenation and the log call. The cursor stays at i, so Ldarg_0 and the
                    // delegate run just before that block.
                    for (int j = 0; j < 6; j++) {
                        il.Instrs[i + j].OpCode = OpCodes.Nop;
                    }
                    if (cd_06 != 0) {
                        cursor.Emit(OpCodes.Ldarg_0);
                        // The name is read only when the cooldown passes. On the frames that
                        // return early, no string is built at all.
                        cursor.EmitDelegate<Action<PlayerControllerB>>((PlayerControllerB self) => {
                            if (Time.frameCount - _6 < cd_06) return;
                            _6 = Time.frameCount;
                            Debug.Log("Called teleport function on " + self.gameObject.name + " [NCS:" + cd_06 + "-" + _6 + "]");
                        });
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Ldfld needs the FieldInfo of a private field, found by name through reflection. If the
        /// field is renamed, GetField returns null and emitting the instruction fails at patch
        /// time.
        /// </summary>
        private static void desk(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr) {
                    if (il.Instrs[i].Operand.ToString() == "Desk: Waiting to grab the items on the desk; {0}") {
                        // The two desk strings each read a different private float field. The
                        // branches differ only in the field name, the slot of _7 and the text.
                        cursor.Index = i;
                        for (var j = 0; j < 6; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_07 != 0) {
                            cursor.Emit(OpCodes.Ldarg_0);
                            // Ldarg_0 followed by Ldfld reads the field at the point where the
                            // original line would have run. The value passed in is therefore the
                            // one that the original message would have shown.
                            cursor.Emit(OpCodes.Ldfld, typeof(DepositItemsDesk).GetField("grabObjectsTimer", BindingFlags.NonPublic | BindingFlags.Instance));
                            cursor.EmitDelegate<Action<float>>((float timer) => {
                                if (Time.frameCount - _7[0] < cd_07) return;
                                _7[0] = Time.frameCount;
                                Debug.Log("Desk: Waiting to grab the items on the desk; " + timer + " [NCS:" + cd_07 + "-" + _7[0] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Desk: no objects on counter, waiting with door open; {0}") {
                        cursor.Index = i;
                        for (var j = 0; j < 6; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_07 != 0) {
                            cursor.Emit(OpCodes.Ldarg_0);
                            cursor.Emit(OpCodes.Ldfld, typeof(DepositItemsDesk).GetField("waitingWithDoorOpenTimer", BindingFlags.NonPublic | BindingFlags.Instance));
                            cursor.EmitDelegate<Action<float>>((float timer) => {
                                if (Time.frameCount - _7[1] < cd_07) return;
                                _7[1] = Time.frameCount;
                                Debug.Log("Desk: no objects on counter, waiting with door open; " + timer + " [NCS:" + cd_07 + "-" + _7[1] + "]");
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The second string reads two private fields and local slot 1 of ShowerTrigger.Update.
        /// Ldloc_1 assumes slot 1 holds the index into playersInShower, so the local layout of the
        /// game method has to match.
        /// </summary>
        private static void shower(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr) {
                    if (il.Instrs[i].Operand.ToString() == "Shower is running with players inside!") {
                        // This string is constant, so it uses the i + 2 placement and a delegate
                        // without arguments. The decal string below places its code before its
                        // block instead, because it has to push values for the delegate.
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_08 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _8[0] < cd_08) return;
                                _8[0] = Time.frameCount;
                                Debug.Log("Shower is running with players inside! [NCS:" + cd_08 + "-" + _8[0] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "spray decal #{0} found as child of {1}") {
                        cursor.Index = i;
                        // The count of 11 nopped instructions covers the formatting of both
                        // arguments and the log call. It must equal the game's instruction count
                        // for this line exactly.
                        for (var j = 0; j < 11; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_08 != 0) {
                            // The three loads run every time execution reaches this point. The
                            // list lookup and the string building happen only on a logging frame.
                            cursor.Emit(OpCodes.Ldarg_0);
                            cursor.Emit(OpCodes.Ldfld, typeof(ShowerTrigger).GetField("cleanDecalIndex", BindingFlags.NonPublic | BindingFlags.Instance));
                            cursor.Emit(OpCodes.Ldarg_0);
                            cursor.Emit(OpCodes.Ldfld, typeof(ShowerTrigger).GetField("playersInShower", BindingFlags.NonPublic | BindingFlags.Instance));
                            cursor.Emit(OpCodes.Ldloc_1);
                            // The arguments arrive in the order they were pushed: the decal index,
                            // the player list, then the list index.
                            cursor.EmitDelegate<Action<int, List<PlayerControllerB>, int>>((int decalIndex, List<PlayerControllerB> players, int index) => {
                                if (Time.frameCount - _8[1] < cd_08) return;
                                _8[1] = Time.frameCount;
                                // players[index] is looked up only after the cooldown check
                                // passes. Its text comes from the object's ToString through string
                                // concatenation. The decal index and the list index arrive as
                                // plain ints.
                                Debug.Log("spray decal #" + decalIndex + " found as child of " + players[index] + " [NCS:" + cd_08 + "-" + _8[1] + "]");
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The delegate takes EnemyAI rather than the giant type because it only reads agent.speed.
        /// Passing the ForestGiantAI instance from Ldarg_0 works because that type derives from
        /// EnemyAI.
        /// </summary>
        private static void giant(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr && il.Instrs[i].Operand.ToString() == "agent speed: {0}") {
                    cursor.Index = i;
                    // Seven instructions are nopped for this line. The cursor stays at i, so
                    // Ldarg_0 and the delegate run before the removed block.
                    for (int j = 0; j < 7; j++) {
                        il.Instrs[i + j].OpCode = OpCodes.Nop;
                    }
                    if (cd_09 != 0) {
                        cursor.Emit(OpCodes.Ldarg_0);
                        // Only agent.speed is read, and only on logging frames. With the default
                        // of 180, a giant that lost sight of a player for 5 seconds at 60 frames
                        // per second logs at most two speed lines instead of about 300.
                        cursor.EmitDelegate<Action<EnemyAI>>((EnemyAI self) => {
                            if (Time.frameCount - _9 < cd_09) return;
                            _9 = Time.frameCount;
                            Debug.Log("agent speed: " + self.agent.speed + " [NCS:" + cd_09 + "-" + _9 + "]");
                        });
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// The seven "secondary use" strings each get their own timer in _10[0..6]. The default
        /// cooldown for this group is 0, so out of the box all seven are removed.
        /// </summary>
        private static void pcb_secondary(ILContext il) {
            var cursor = new ILCursor(il);
            // ItemSecondaryUse_performed runs once per press, not once per frame. With a cooldown
            // of 60, a second press within the same 60 frames logs none of the strings it reaches,
            // because each string's own timer is still below 60.
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr) {
                    if (il.Instrs[i].Operand.ToString() == "secondary use A") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_10 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                // Each of the seven branches writes only its own slot of _10, and
                                // _10 has exactly seven entries.
                                if (Time.frameCount - _10[0] < cd_10) return;
                                _10[0] = Time.frameCount;
                                Debug.Log("secondary use A" + " [NCS:" + cd_10 + "-" + _10[0] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "secondary use B") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_10 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _10[1] < cd_10) return;
                                _10[1] = Time.frameCount;
                                Debug.Log("secondary use B" + " [NCS:" + cd_10 + "-" + _10[1] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "secondary use C") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_10 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _10[2] < cd_10) return;
                                _10[2] = Time.frameCount;
                                Debug.Log("secondary use C" + " [NCS:" + cd_10 + "-" + _10[2] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "secondary use D") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_10 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _10[3] < cd_10) return;
                                _10[3] = Time.frameCount;
                                Debug.Log("secondary use D" + " [NCS:" + cd_10 + "-" + _10[3] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "secondary use E") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_10 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _10[4] < cd_10) return;
                                _10[4] = Time.frameCount;
                                Debug.Log("secondary use E" + " [NCS:" + cd_10 + "-" + _10[4] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "secondary use F") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_10 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _10[5] < cd_10) return;
                                _10[5] = Time.frameCount;
                                Debug.Log("secondary use F" + " [NCS:" + cd_10 + "-" + _10[5] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "secondary use G") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_10 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _10[6] < cd_10) return;
                                _10[6] = Time.frameCount;
                                Debug.Log("secondary use G" + " [NCS:" + cd_10 + "-" + _10[6] + "]");
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Several webs can call PlayerLeaveWeb in the same frame. A cooldown of 1 already cuts
        /// those down to one line per frame, because frameCount - last is 0 for the later calls.
        /// </summary>
        private static void spider(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr && il.Instrs[i].Operand.ToString() == "Player leave web called") {
                    // Here the cursor stays at i, so the delegate without arguments runs just
                    // before the nopped pair.
                    cursor.Index = i;
                    for (var j = 0; j < 2; j++) {
                        il.Instrs[i + j].OpCode = OpCodes.Nop;
                    }
                    if (cd_11 != 0) {
                        cursor.EmitDelegate<Action>(() => {
                            // With a cooldown of 1 and ten webs on frame 500, the first call sees
                            // a difference of at least 1, logs, and sets _11 to 500. The next nine
                            // calls see 0 < 1 and return.
                            if (Time.frameCount - _11 < cd_11) return;
                            _11 = Time.frameCount;
                            Debug.Log("Player leave web called" + " [NCS:" + cd_11 + "-" + _11 + "]");
                        });
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Patches ScanGun's MoveNext, which the ILHook in Awake targets. Its four strings use
        /// slots 0 to 3 of _12, and patch_2 and patch_3 continue from slot 4. The loop never
        /// breaks, so all four strings are found in a single pass.
        /// </summary>
        private static void patch_1(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr) {
                    if (il.Instrs[i].Operand.ToString() == "Scan A") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_12 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _12[0] < cd_12) return;
                                _12[0] = Time.frameCount;
                                Debug.Log("Scan A" + " [NCS:" + cd_12 + "-" + _12[0] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Scan B") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_12 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _12[1] < cd_12) return;
                                _12[1] = Time.frameCount;
                                Debug.Log("Scan B" + " [NCS:" + cd_12 + "-" + _12[1] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Got shockable transform name : ") {
                        // The message is built over 7 instructions. Instruction i + 1 is kept,
                        // because the value it leaves on the stack is the IShockableWithGun
                        // component that the inserted delegate consumes in place of the original
                        // concatenation. Every other instruction in the block is nopped.
                        cursor.Index = i + 7;
                        for (var j = 0; j < 7; j++) {
                            if (j != 1) il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_12 != 0) {
                            // The component arrives as a delegate argument, so
                            // GetShockableTransform and the name lookup run only on logging
                            // frames. The original concatenation ran them on every call.
                            cursor.EmitDelegate<Action<IShockableWithGun>>((IShockableWithGun component) => {
                                if (Time.frameCount - _12[2] < cd_12) return;
                                _12[2] = Time.frameCount;
                                Debug.Log("Got shockable transform name : " + component.GetShockableTransform().gameObject.name + " [NCS:" + cd_12 + "-" + _12[2] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Zap gun light off!!!") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_12 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _12[3] < cd_12) return;
                                _12[3] = Time.frameCount;
                                Debug.Log("Zap gun light off!!!" + " [NCS:" + cd_12 + "-" + _12[3] + "]");
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Patches GunMeetsConditionsToShock. Its two strings use slots 4 and 5 of _12, and neither
        /// branch breaks, so both strings are found whatever their order in the method.
        /// </summary>
        private static void patch_2(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr) {
                    if (il.Instrs[i].Operand.ToString() == "Target position: {0}") {
                        cursor.Index = i;
                        for (var j = 0; j < 5; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_12 != 0) {
                            // In an instance method, argument 0 is the instance, so Ldarg_2 is the
                            // second declared parameter. It is taken here as the target position.
                            cursor.Emit(OpCodes.Ldarg_2);
                            cursor.EmitDelegate<Action<Vector3>>((Vector3 position) => {
                                if (Time.frameCount - _12[4] < cd_12) return;
                                _12[4] = Time.frameCount;
                                Debug.Log("Target position: " + position + " [NCS:" + cd_12 + "-" + _12[4] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Gun not meeting conditions to zap; {0}; {1}; {2}") {
                        // The original line evaluates three conditions inline across 21
                        // instructions. The delegate rebuilds them from gunOverheat, local slot 0
                        // and argument 2, and recomputes the distance and linecast only when the
                        // cooldown allows a log.
                        cursor.Index = i;
                        for (var j = 0; j < 21; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_12 != 0) {
                            cursor.Emit(OpCodes.Ldarg_0);
                            // GetField called with only a name searches public members, so
                            // gunOverheat must be a public field. The private fields read by the
                            // other hooks need the NonPublic flag.
                            cursor.Emit(OpCodes.Ldfld, typeof(PatcherTool).GetField("gunOverheat"));
                            cursor.Emit(OpCodes.Ldloc_0);
                            cursor.Emit(OpCodes.Ldarg_2);
                            // The three parameters take the three pushed values in order: the
                            // overheat, local 0 and argument 2. Booleans print as True or False.
                            // An overheat of 2.5 with a target 0.5 units away gives "True; True;"
                            // followed by the linecast result.
                            cursor.EmitDelegate<Action<float, Vector3, Vector3>>((float overheat, Vector3 position, Vector3 target_position) => {
                                if (Time.frameCount - _12[5] < cd_12) return;
                                _12[5] = Time.frameCount;
                                // The thresholds 2 and 0.7 and the linecast mask are copied into
                                // this message. They have to be kept in step with the checks in
                                // the game method if this line is to report the same results.
                                Debug.Log("Gun not meeting conditions to zap; " + (overheat > 2f) + "; " + (Vector3.Distance(position, target_position) < 0.7f) + "; " + Physics.Linecast(position, target_position, StartOfRound.Instance.collidersAndRoomMask, QueryTriggerInteraction.Ignore) + " [NCS:" + cd_12 + "-" + _12[5] + "]");
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Patches ItemActivate, using slots 6 to 8 of _12. All three strings are constant, so each
        /// uses the i + 2 placement with a delegate that takes no arguments.
        /// </summary>
        private static void patch_3(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr) {
                    if (il.Instrs[i].Operand.ToString() == "Stop shocking gun") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_12 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _12[6] < cd_12) return;
                                _12[6] = Time.frameCount;
                                Debug.Log("Stop shocking gun" + " [NCS:" + cd_12 + "-" + _12[6] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Start scanning gun") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_12 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _12[7] < cd_12) return;
                                _12[7] = Time.frameCount;
                                Debug.Log("Start scanning gun" + " [NCS:" + cd_12 + "-" + _12[7] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Use patcher tool") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_12 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _12[8] < cd_12) return;
                                _12[8] = Time.frameCount;
                                Debug.Log("Use patcher tool" + " [NCS:" + cd_12 + "-" + _12[8] + "]");
                            });
                        }
                    }
                }
            }
        }
        private static void radio_1(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr && il.Instrs[i].Operand.ToString() == "Set local client speaking on walkie talkie: {0}") {
                    cursor.Index = i;
                    for (int j = 0; j < 5; j++) {
                        il.Instrs[i + j].OpCode = OpCodes.Nop;
                    }
                    if (cd_13 != 0) {
                        // Ldarg_1 is the first declared parameter, and it is passed on as the
                        // speaking flag. The delegate prints it as True or False.
                        cursor.Emit(OpCodes.Ldarg_1);
                        cursor.EmitDelegate<Action<bool>>((bool speaking) => {
                            if (Time.frameCount - _13[0] < cd_13) return;
                            _13[0] = Time.frameCount;
                            Debug.Log("Set local client speaking on walkie talkie: " + speaking + " [NCS:" + cd_13 + "-" + _13[0] + "]");
                        });
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// The walkie talkie strings read the static allWalkieTalkies list with Ldsfld, which needs
        /// no instance. Local slot 0 is taken as the loop index into that list.
        /// </summary>
        private static void radio_2(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr) {
                    if (il.Instrs[i].Operand.ToString() == "Walkie talkie A") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_13 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _13[1] < cd_13) return;
                                _13[1] = Time.frameCount;
                                Debug.Log("Walkie talkie A" + " [NCS:" + cd_13 + "-" + _13[1] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Walkie talkie #{0} {1} B") {
                        // The ten nopped instructions include the list lookup and the name read.
                        // The delegate repeats those lookups, from the static list and local slot
                        // 0, but only on a logging frame.
                        cursor.Index = i + 10;
                        for (var j = 0; j < 10; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_13 != 0) {
                            // GetField without flags finds allWalkieTalkies only if that field is
                            // public.
                            cursor.Emit(OpCodes.Ldsfld, typeof(WalkieTalkie).GetField("allWalkieTalkies"));
                            cursor.Emit(OpCodes.Ldloc_0);
                            cursor.EmitDelegate<Action<List<WalkieTalkie>, int>>((List<WalkieTalkie> list, int index) => {
                                if (Time.frameCount - _13[2] < cd_13) return;
                                _13[2] = Time.frameCount;
                                Debug.Log("Walkie talkie #" + index + " " + list[index].gameObject.name + " B" + " [NCS:" + cd_13 + "-" + _13[2] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "is walkie being used: {0}") {
                        cursor.Index = i + 8;
                        for (var j = 0; j < 8; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_13 != 0) {
                            cursor.Emit(OpCodes.Ldsfld, typeof(WalkieTalkie).GetField("allWalkieTalkies"));
                            cursor.Emit(OpCodes.Ldloc_0);
                            cursor.EmitDelegate<Action<List<WalkieTalkie>, int>>((List<WalkieTalkie> list, int index) => {
                                if (Time.frameCount - _13[3] < cd_13) return;
                                _13[3] = Time.frameCount;
                                Debug.Log("is walkie being used: " + list[index].isBeingUsed + " [NCS:" + cd_13 + "-" + _13[3] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Walkie talkie #{0}  {1} C") {
                        // This text has two spaces before {1}. Both the match and the rebuilt
                        // message keep them, so the B and C lines stay different.
                        cursor.Index = i + 10;
                        for (var j = 0; j < 10; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_13 != 0) {
                            cursor.Emit(OpCodes.Ldsfld, typeof(WalkieTalkie).GetField("allWalkieTalkies"));
                            cursor.Emit(OpCodes.Ldloc_0);
                            cursor.EmitDelegate<Action<List<WalkieTalkie>, int>>((List<WalkieTalkie> list, int index) => {
                                if (Time.frameCount - _13[4] < cd_13) return;
                                _13[4] = Time.frameCount;
                                Debug.Log("Walkie talkie #" + index + "  " + list[index].gameObject.name + " C" + " [NCS:" + cd_13 + "-" + _13[4] + "]");
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The "{0}" pattern matches any ldstr whose text is exactly "{0}" in this method. It
        /// relies on PlayerIsHoldingAnotherWalkieTalkie containing only one such string.
        /// </summary>
        private static void radio_3(ILContext il) {
            // Handles PlayerIsHoldingAnotherWalkieTalkie, using slots 5 to 8 of _13. The three
            // "False" strings are constant, while the "{0}" line takes its value from argument 1.
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr) {
                    if (il.Instrs[i].Operand.ToString() == "False A") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_13 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _13[5] < cd_13) return;
                                _13[5] = Time.frameCount;
                                Debug.Log("False A" + " [NCS:" + cd_13 + "-" + _13[5] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "False B") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_13 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _13[6] < cd_13) return;
                                _13[6] = Time.frameCount;
                                Debug.Log("False B" + " [NCS:" + cd_13 + "-" + _13[6] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "False C") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_13 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _13[7] < cd_13) return;
                                _13[7] = Time.frameCount;
                                Debug.Log("False C" + " [NCS:" + cd_13 + "-" + _13[7] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "{0}") {
                        // Six instructions are nopped for the "{0}" log. The replacement logs
                        // isPocketed of the WalkieTalkie passed as argument 1.
                        cursor.Index = i + 6;
                        for (var j = 0; j < 6; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_13 != 0) {
                            // Ldarg_1 is the first declared parameter, a WalkieTalkie, because
                            // argument 0 is the instance.
                            cursor.Emit(OpCodes.Ldarg_1);
                            cursor.EmitDelegate<Action<WalkieTalkie>>((WalkieTalkie walkie) => {
                                if (Time.frameCount - _13[8] < cd_13) return;
                                _13[8] = Time.frameCount;
                                Debug.Log(walkie.isPocketed + " [NCS:" + cd_13 + "-" + _13[8] + "]");
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Limits the line that HoldCordDown logs while the cord is held. At the default of 300 and
        /// 60 frames per second, holding for 12 seconds, which is 720 frames, gives at most three
        /// lines instead of about 720.
        /// </summary>
        private static void cord(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr && il.Instrs[i].Operand.ToString() == "HOLD horn local client called") {
                    cursor.Index = i + 2;
                    for (var j = 0; j < 2; j++) {
                        il.Instrs[i + j].OpCode = OpCodes.Nop;
                    }
                    if (cd_14 != 0) {
                        cursor.EmitDelegate<Action>(() => {
                            // _14 is one timer for every alarm cord.
                            if (Time.frameCount - _14 < cd_14) return;
                            _14 = Time.frameCount;
                            Debug.Log("HOLD horn local client called" + " [NCS:" + cd_14 + "-" + _14 + "]");
                        });
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Local slot 0 is taken to be the distance to the noise. Ldarg_0 passes the dog itself so
        /// the delegate can read its name.
        /// </summary>
        private static void dog_1(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr && il.Instrs[i].Operand.ToString() == "dog '{0}': Heard noise! Distance: {1} meters") {
                    cursor.Index = i;
                    for (int j = 0; j < 8; j++) {
                        il.Instrs[i + j].OpCode = OpCodes.Nop;
                    }
                    if (cd_15 != 0) {
                        cursor.Emit(OpCodes.Ldarg_0);
                        // Ldloc_0 pushes the float that is taken as the distance, after the dog
                        // itself. The delegate's parameters come in that same order.
                        cursor.Emit(OpCodes.Ldloc_0);
                        cursor.EmitDelegate<Action<MouthDogAI, float>>((MouthDogAI self, float distance) => {
                            if (Time.frameCount - _15[0] < cd_15) return;
                            _15[0] = Time.frameCount;
                            Debug.Log("dog '" + self.gameObject.name + "': Heard noise! Distance: " + distance + " meters" + " [NCS:" + cd_15 + "-" + _15[0] + "]");
                        });
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Handles EnrageDogOnLocalClient, using slots 1 to 3 of _15. dog_1 uses slot 0, and dog_3
        /// and dog_4 use slots 4 and 5.
        /// </summary>
        private static void dog_2(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr) {
                    if (il.Instrs[i].Operand.ToString() == "Mouth dog targetPos 1: {0}; distanceToNoise: {1}") {
                        cursor.Index = i;
                        for (var j = 0; j < 7; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_15 != 0) {
                            // Ldarg_1 and Ldarg_2 are the first two declared parameters, a
                            // position and a distance. They are pushed in the order the delegate
                            // expects.
                            cursor.Emit(OpCodes.Ldarg_1);
                            cursor.Emit(OpCodes.Ldarg_2);
                            cursor.EmitDelegate<Action<Vector3, float>>((Vector3 position, float distance) => {
                                if (Time.frameCount - _15[1] < cd_15) return;
                                _15[1] = Time.frameCount;
                                Debug.Log("Mouth dog targetPos 1: " + position + "; distanceToNoise: " + distance + " [NCS:" + cd_15 + "-" + _15[1] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Mouth dog targetPos 2: {0}") {
                        cursor.Index = i;
                        for (var j = 0; j < 5; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_15 != 0) {
                            cursor.Emit(OpCodes.Ldarg_1);
                            cursor.EmitDelegate<Action<Vector3>>((Vector3 position) => {
                                if (Time.frameCount - _15[2] < cd_15) return;
                                _15[2] = Time.frameCount;
                                Debug.Log("Mouth dog targetPos 2: " + position + " [NCS:" + cd_15 + "-" + _15[2] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Dog lastheardnoisePosition: {0}") {
                        // lastHeardNoisePosition is read through a private field at the point of
                        // the log, not from an argument.
                        cursor.Index = i;
                        for (var j = 0; j < 6; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_15 != 0) {
                            cursor.Emit(OpCodes.Ldarg_0);
                            cursor.Emit(OpCodes.Ldfld, typeof(MouthDogAI).GetField("lastHeardNoisePosition", BindingFlags.NonPublic | BindingFlags.Instance));
                            cursor.EmitDelegate<Action<Vector3>>((Vector3 position) => {
                                if (Time.frameCount - _15[3] < cd_15) return;
                                _15[3] = Time.frameCount;
                                Debug.Log("Dog lastheardnoisePosition: " + position + " [NCS:" + cd_15 + "-" + _15[3] + "]");
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Handles ReactToOtherDogHowl, using slot 4 of _15. The position that is logged is the
        /// first parameter, loaded by Ldarg_1.
        /// </summary>
        private static void dog_3(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr && il.Instrs[i].Operand.ToString() == "Setting lastHeardNoisePosition to {0}") {
                    cursor.Index = i;
                    for (int j = 0; j < 5; j++) {
                        il.Instrs[i + j].OpCode = OpCodes.Nop;
                    }
                    if (cd_15 != 0) {
                        cursor.Emit(OpCodes.Ldarg_1);
                        cursor.EmitDelegate<Action<Vector3>>((Vector3 position) => {
                            if (Time.frameCount - _15[4] < cd_15) return;
                            _15[4] = Time.frameCount;
                            Debug.Log("Setting lastHeardNoisePosition to " + position + " [NCS:" + cd_15 + "-" + _15[4] + "]");
                        });
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Handles EndLungeClientRpc, using slot 5 of _15. This constant line places its delegate
        /// before the nopped pair.
        /// </summary>
        private static void dog_4(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr && il.Instrs[i].Operand.ToString() == "Ending lunge") {
                    cursor.Index = i;
                    for (int j = 0; j < 2; j++) {
                        il.Instrs[i + j].OpCode = OpCodes.Nop;
                    }
                    if (cd_15 != 0) {
                        cursor.EmitDelegate<Action>(() => {
                            if (Time.frameCount - _15[5] < cd_15) return;
                            _15[5] = Time.frameCount;
                            Debug.Log("Ending lunge" + " [NCS:" + cd_15 + "-" + _15[5] + "]");
                        });
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Handles both lines of EnemyAI.SwitchToBehaviourStateOnLocalClient with _16[0] and
        /// _16[1]. Every enemy type shares these two slots, so a wave of state changes from many
        /// enemies still logs each line at most once per cooldown.
        /// </summary>
        private static void enemy_behaviour(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr) {
                    if (il.Instrs[i].Operand.ToString() == "Current behaviour state: {0}") {
                        cursor.Index = i;
                        for (var j = 0; j < 6; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_16 != 0) {
                            cursor.Emit(OpCodes.Ldarg_0);
                            cursor.EmitDelegate<Action<EnemyAI>>((EnemyAI self) => {
                                if (Time.frameCount - _16[0] < cd_16) return;
                                _16[0] = Time.frameCount;
                                // currentBehaviourStateIndex is read when the delegate runs. That
                                // is the point where the original line ran, so the value shown is
                                // the one the state had there.
                                Debug.Log("Current behaviour state: " + self.currentBehaviourStateIndex + " [NCS:" + cd_16 + "-" + _16[0] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "CHANGING BEHAVIOUR STATE!!! to {0}") {
                        cursor.Index = i + 5;
                        for (var j = 0; j < 5; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_16 != 0) {
                            // Ldarg_1 is the first declared parameter, taken as the index of the
                            // state being switched to.
                            cursor.Emit(OpCodes.Ldarg_1);
                            cursor.EmitDelegate<Action<int>>((int index) => {
                                if (Time.frameCount - _16[1] < cd_16) return;
                                _16[1] = Time.frameCount;
                                Debug.Log("CHANGING BEHAVIOUR STATE!!! to " + index + " [NCS:" + cd_16 + "-" + _16[1] + "]");
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Here the message starts with the object's name, so the instructions that load the name
        /// come before the ldstr. Nopping starts at i - 3 to remove them, then continues through
        /// the call. The cursor goes to i + 3 for the first string and to i + 5 for the second,
        /// which places the delegate after the whole removed block.
        /// </summary>
        private static void hoarder(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr) {
                    if (il.Instrs[i].Operand.ToString() == ": Setting target object and going towards it.") {
                        cursor.Index = i + 3;
                        for (var j = 0; j < 6; j++) {
                            // The window of 6 instructions runs from i - 3 to i + 2. A change in
                            // how the game loads the name shifts this window.
                            il.Instrs[i - 3 + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_17 != 0) {
                            // The instructions that loaded the name were nopped. The delegate
                            // therefore receives the bug itself and reads gameObject.name only on
                            // logging frames.
                            cursor.Emit(OpCodes.Ldarg_0);
                            cursor.EmitDelegate<Action<HoarderBugAI>>((HoarderBugAI self) => {
                                if (Time.frameCount - _17[0] < cd_17) return;
                                _17[0] = Time.frameCount;
                                Debug.Log(self.gameObject.name + ": Setting target object and going towards it." + " [NCS:" + cd_17 + "-" + _17[0] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == ": i found an object but cannot reach it (or it has been taken by another bug): ") {
                        // This window of 8 instructions also covers the item name appended after
                        // the string.
                        cursor.Index = i + 5;
                        for (var j = 0; j < 8; j++) {
                            il.Instrs[i - 3 + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_17 != 0) {
                            cursor.Emit(OpCodes.Ldarg_0);
                            // Ldarg_1 is the first declared parameter. It is taken as the
                            // GameObject whose name the original line appended.
                            cursor.Emit(OpCodes.Ldarg_1);
                            cursor.EmitDelegate<Action<HoarderBugAI, GameObject>>((HoarderBugAI self, GameObject item) => {
                                if (Time.frameCount - _17[1] < cd_17) return;
                                _17[1] = Time.frameCount;
                                Debug.Log(self.gameObject.name + ": i found an object but cannot reach it (or it has been taken by another bug): " + item.name + " [NCS:" + cd_17 + "-" + _17[1] + "]");
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Single-string hooks break only after emitting. When the cooldown is 0, the loop keeps
        /// scanning harmlessly to the end.
        /// </summary>
        private static void random_nav(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr && il.Instrs[i].Operand.ToString() == "Unable to get random nav mesh position in radius! Returning old pos") {
                    cursor.Index = i + 2;
                    for (var j = 0; j < 2; j++) {
                        il.Instrs[i + j].OpCode = OpCodes.Nop;
                    }
                    if (cd_18 != 0) {
                        // All callers share _18, whatever enemy asked for the position. Several
                        // failures in one frame log at most once.
                        cursor.EmitDelegate<Action>(() => {
                            if (Time.frameCount - _18 < cd_18) return;
                            _18 = Time.frameCount;
                            Debug.Log("Unable to get random nav mesh position in radius! Returning old pos" + " [NCS:" + cd_18 + "-" + _18 + "]");
                        });
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Handles OnTriggerStay, using slot 0 of _19, while sand_2 uses slots 1 to 4. Because this
        /// is a single-string hook, it breaks after emitting.
        /// </summary>
        private static void sand_1(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr && il.Instrs[i].Operand.ToString() == "Set local player to sinking!") {
                    cursor.Index = i + 2;
                    for (var j = 0; j < 2; j++) {
                        il.Instrs[i + j].OpCode = OpCodes.Nop;
                    }
                    if (cd_19 != 0) {
                        cursor.EmitDelegate<Action>(() => {
                            if (Time.frameCount - _19[0] < cd_19) return;
                            _19[0] = Time.frameCount;
                            Debug.Log("Set local player to sinking!" + " [NCS:" + cd_19 + "-" + _19[0] + "]");
                        });
                        break;
                    }
                }
            }
        }
        private static void sand_2(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr) {
                    // The comparisons are exact, so "Quicksand is sinking local player! B" does
                    // not match the shorter branch below. Each of the three sinking lines reaches
                    // its own slot.
                    if (il.Instrs[i].Operand.ToString() == "Quicksand is not sinking local player!") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_19 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _19[1] < cd_19) return;
                                _19[1] = Time.frameCount;
                                Debug.Log("Quicksand is not sinking local player!" + " [NCS:" + cd_19 + "-" + _19[1] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Quicksand is sinking local player!") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_19 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _19[2] < cd_19) return;
                                _19[2] = Time.frameCount;
                                Debug.Log("Quicksand is sinking local player!" + " [NCS:" + cd_19 + "-" + _19[2] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Quicksand is sinking local player! B") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_19 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _19[3] < cd_19) return;
                                _19[3] = Time.frameCount;
                                Debug.Log("Quicksand is sinking local player! B" + " [NCS:" + cd_19 + "-" + _19[3] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Quicksand is sinking local player! C") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_19 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _19[4] < cd_19) return;
                                _19[4] = Time.frameCount;
                                Debug.Log("Quicksand is sinking local player! C" + " [NCS:" + cd_19 + "-" + _19[4] + "]");
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The message is constant, so only the ldstr and the Debug.Log call are removed, and an
        /// argument-free delegate follows them.
        /// </summary>
        private static void enemy_not_targetable(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr && il.Instrs[i].Operand.ToString() == "Player is not targetable") {
                    cursor.Index = i + 2;
                    for (var j = 0; j < 2; j++) {
                        il.Instrs[i + j].OpCode = OpCodes.Nop;
                    }
                    if (cd_20 != 0) {
                        cursor.EmitDelegate<Action>(() => {
                            // With the default of 180, suppose the last log was at frame 2000.
                            // Contact on every frame from 3000 to 3359 then logs on frames 3000
                            // and 3180 only.
                            if (Time.frameCount - _20 < cd_20) return;
                            _20 = Time.frameCount;
                            Debug.Log("Player is not targetable" + " [NCS:" + cd_20 + "-" + _20 + "]");
                        });
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Handles three strings in MaskedPlayerEnemy.DetectNoise, using _21[0] to _21[2]. All
        /// masked enemies share these slots.
        /// </summary>
        private static void masked(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr) {
                    if (il.Instrs[i].Operand.ToString() == "Noise heard relative loudness: {0}") {
                        cursor.Index = i + 5;
                        for (var j = 0; j < 5; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_21 != 0) {
                            // Ldloc_1 is taken as the relative loudness. The delegate is inserted
                            // at i + 5, right after the five nopped instructions.
                            cursor.Emit(OpCodes.Ldloc_1);
                            cursor.EmitDelegate<Action<float>>((float loudness) => {
                                if (Time.frameCount - _21[0] < cd_21) return;
                                _21[0] = Time.frameCount;
                                Debug.Log("Noise heard relative loudness: " + loudness + " [NCS:" + cd_21 + "-" + _21[0] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Can't hear noise reason A") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_21 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _21[1] < cd_21) return;
                                _21[1] = Time.frameCount;
                                Debug.Log("Can't hear noise reason A" + " [NCS:" + cd_21 + "-" + _21[1] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Can't hear noise reason B") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_21 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _21[2] < cd_21) return;
                                _21[2] = Time.frameCount;
                                Debug.Log("Can't hear noise reason B" + " [NCS:" + cd_21 + "-" + _21[2] + "]");
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// This hook must not break, since it handles eleven strings in one pass, each with its own
        /// slot in _22[0..10]. bushwolf_big continues at slots 11 to 14 of the same array.
        /// </summary>
        private static void bushwolf_update(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr) {
                    if (il.Instrs[i].Operand.ToString() == "Fox spotted meter: {0}") {
                        cursor.Index = i + 6;
                        for (int j = 0; j < 6; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_22 != 0) {
                            // spottedMeter is read from the instance on logging frames only.
                            cursor.Emit(OpCodes.Ldarg_0);
                            cursor.EmitDelegate<Action<BushWolfEnemy>>((BushWolfEnemy self) => {
                                if (Time.frameCount - _22[0] < cd_22) return;
                                _22[0] = Time.frameCount;
                                Debug.Log("Fox spotted meter: " + self.spottedMeter + " [NCS:" + cd_22 + "-" + _22[0] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Fox A") {
                        // The constant strings Fox A to Fox J take slots 1 to 10, in letter order.
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_22 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _22[1] < cd_22) return;
                                _22[1] = Time.frameCount;
                                Debug.Log("Fox A" + " [NCS:" + cd_22 + "-" + _22[1] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Fox B") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_22 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _22[2] < cd_22) return;
                                _22[2] = Time.frameCount;
                                Debug.Log("Fox B" + " [NCS:" + cd_22 + "-" + _22[2] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Fox C; {0}; {1}") {
                        cursor.Index = i + 7;
                        for (int j = 0; j < 7; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_22 != 0) {
                            // Local slots 14 and 15 of BushWolfEnemy.Update are taken to be the
                            // distance and the angle. The explicit Ldloc with an index is needed
                            // because there are no short opcodes past slot 3.
                            cursor.Emit(OpCodes.Ldloc, 14);
                            cursor.Emit(OpCodes.Ldloc, 15);
                            cursor.EmitDelegate<Action<float, float>>((float distance, float angle) => {
                                if (Time.frameCount - _22[3] < cd_22) return;
                                _22[3] = Time.frameCount;
                                Debug.Log("Fox C; " + distance + "; " + angle + " [NCS:" + cd_22 + "-" + _22[3] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Fox D") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_22 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _22[4] < cd_22) return;
                                _22[4] = Time.frameCount;
                                Debug.Log("Fox D" + " [NCS:" + cd_22 + "-" + _22[4] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Fox E") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_22 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _22[5] < cd_22) return;
                                _22[5] = Time.frameCount;
                                Debug.Log("Fox E" + " [NCS:" + cd_22 + "-" + _22[5] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Fox F") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_22 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _22[6] < cd_22) return;
                                _22[6] = Time.frameCount;
                                Debug.Log("Fox F" + " [NCS:" + cd_22 + "-" + _22[6] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Fox G") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_22 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _22[7] < cd_22) return;
                                _22[7] = Time.frameCount;
                                Debug.Log("Fox G" + " [NCS:" + cd_22 + "-" + _22[7] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Fox H") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_22 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _22[8] < cd_22) return;
                                _22[8] = Time.frameCount;
                                Debug.Log("Fox H" + " [NCS:" + cd_22 + "-" + _22[8] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Fox I") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_22 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _22[9] < cd_22) return;
                                _22[9] = Time.frameCount;
                                Debug.Log("Fox I" + " [NCS:" + cd_22 + "-" + _22[9] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Fox J") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_22 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _22[10] < cd_22) return;
                                _22[10] = Time.frameCount;
                                Debug.Log("Fox J" + " [NCS:" + cd_22 + "-" + _22[10] + "]");
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Handles GetBiggestWeedPatch. Its four strings take slots 11 to 14 of _22, after the
        /// eleven used by bushwolf_update.
        /// </summary>
        private static void bushwolf_big(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr) {
                    if (il.Instrs[i].Operand.ToString() == "Bush wolf: No game objects found with spore tag; cancelling") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_22 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _22[11] < cd_22) return;
                                _22[11] = Time.frameCount;
                                Debug.Log("Bush wolf: No game objects found with spore tag; cancelling" + " [NCS:" + cd_22 + "-" + _22[11] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "{0}: Mold spore {1} at {2} surrounded by {3}") {
                        // This line formats four values across 32 instructions. The replacement
                        // passes local slot 6 as the index, local slot 0 as the spore objects and
                        // local slot 3 as the count.
                        cursor.Index = i + 32;
                        for (var j = 0; j < 32; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_22 != 0) {
                            cursor.Emit(OpCodes.Ldloc, 6);
                            cursor.Emit(OpCodes.Ldloc_0);
                            cursor.Emit(OpCodes.Ldloc_3);
                            cursor.EmitDelegate<Action<int, GameObject[], int>>((int index, GameObject[] objects, int surrounding) => {
                                if (Time.frameCount - _22[12] < cd_22) return;
                                _22[12] = Time.frameCount;
                                // objects[index] is a GameObject, so .gameObject returns the same
                                // object. The name and the transform position are read only on
                                // logging frames.
                                Debug.Log(index + ": Mold spore " + objects[index].gameObject.name + " at " + objects[index].transform.position + " surrounded by " + surrounding + " [NCS:" + cd_22 + "-" + _22[12] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Bush wolf: Most surrounding spores is {0}") {
                        cursor.Index = i + 5;
                        for (var j = 0; j < 5; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_22 != 0) {
                            // Ldloc_2 is taken as the highest surrounding count.
                            cursor.Emit(OpCodes.Ldloc_2);
                            cursor.EmitDelegate<Action<int>>((int mostSurrounding) => {
                                if (Time.frameCount - _22[13] < cd_22) return;
                                _22[13] = Time.frameCount;
                                Debug.Log("Bush wolf: Most surrounding spores is " + mostSurrounding + " [NCS:" + cd_22 + "-" + _22[13] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Bush wolf: All spores found were lone spores; cancelling") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_22 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _22[14] < cd_22) return;
                                _22[14] = Time.frameCount;
                                Debug.Log("Bush wolf: All spores found were lone spores; cancelling" + " [NCS:" + cd_22 + "-" + _22[14] + "]");
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Handles DestroyMoldAtPosition, using slots 0 and 1 of _23. bush_generate continues from
        /// slot 2.
        /// </summary>
        private static void bush_destroy(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr) {
                    if (il.Instrs[i].Operand.ToString() == "weeds found at pos {0}: {1}") {
                        cursor.Index = i + 7;
                        for (var j = 0; j < 7; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_23 != 0) {
                            // Ldarg_1 is the first declared parameter, taken as the position.
                            // Ldloc_0 is taken as the count of weeds found there.
                            cursor.Emit(OpCodes.Ldarg_1);
                            cursor.Emit(OpCodes.Ldloc_0);
                            cursor.EmitDelegate<Action<Vector3, int>>((Vector3 position, int weeds) => {
                                if (Time.frameCount - _23[0] < cd_23) return;
                                _23[0] = Time.frameCount;
                                Debug.Log("weeds found at pos " + position + ": " + weeds + " [NCS:" + cd_23 + "-" + _23[0] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Index: {0}") {
                        cursor.Index = i + 5;
                        for (var j = 0; j < 5; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_23 != 0) {
                            // Ldloc_2 is taken as the index being logged. The delegate is inserted
                            // after the five nopped instructions.
                            cursor.Emit(OpCodes.Ldloc_2);
                            cursor.EmitDelegate<Action<int>>((int index) => {
                                if (Time.frameCount - _23[1] < cd_23) return;
                                _23[1] = Time.frameCount;
                                Debug.Log("Index: " + index + " [NCS:" + cd_23 + "-" + _23[1] + "]");
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// GenerateMold has many locals. Every Ldloc index below is tied to the local layout of the
        /// game method, and a game update that reorders the locals makes these read the wrong
        /// values.
        /// </summary>
        private static void bush_generate(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr) {
                    if (il.Instrs[i].Operand.ToString() == "Mold iteration {0}") {
                        cursor.Index = i + 5;
                        for (var j = 0; j < 5; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_23 != 0) {
                            // Locals 13 and 18 come back in later branches as the iteration and
                            // the spore index. Every branch that loads them reads the same slots.
                            cursor.Emit(OpCodes.Ldloc, 13);
                            cursor.EmitDelegate<Action<int>>((int iteration) => {
                                if (Time.frameCount - _23[2] < cd_23) return;
                                _23[2] = Time.frameCount;
                                Debug.Log("Mold iteration " + iteration + " [NCS:" + cd_23 + "-" + _23[2] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Spore duplication count: {0}") {
                        cursor.Index = i + 5;
                        for (var j = 0; j < 5; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_23 != 0) {
                            cursor.Emit(OpCodes.Ldloc, 19);
                            cursor.EmitDelegate<Action<int>>((int duplicationCount) => {
                                if (Time.frameCount - _23[3] < cd_23) return;
                                _23[3] = Time.frameCount;
                                Debug.Log("Spore duplication count: " + duplicationCount + " [NCS:" + cd_23 + "-" + _23[3] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Mold #{0} of it#{1} pos: {2} ; {3}") {
                        cursor.Index = i + 25;
                        for (var j = 0; j < 25; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_23 != 0) {
                            // The four loads match the delegate's parameters in order: the spore
                            // index, the iteration, the position and whether a position was found.
                            cursor.Emit(OpCodes.Ldloc, 18);
                            cursor.Emit(OpCodes.Ldloc, 13);
                            cursor.Emit(OpCodes.Ldloc, 6);
                            cursor.Emit(OpCodes.Ldloc, 10);
                            cursor.EmitDelegate<Action<int, int, Vector3, bool>>((int sporeIndex, int iteration, Vector3 position, bool foundPosition) => {
                                if (Time.frameCount - _23[4] < cd_23) return;
                                _23[4] = Time.frameCount;
                                Debug.Log("Mold #" + sporeIndex + " of it#" + iteration + " pos: " + position + " ; " + foundPosition + " [NCS:" + cd_23 + "-" + _23[4] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "previousSpores[{0}]: pos {1}, marked {2}") {
                        cursor.Index = i + 15;
                        for (var j = 0; j < 15; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_23 != 0) {
                            cursor.Emit(OpCodes.Ldloc, 18);
                            // The list and the index are passed in, so spores[index] is read only
                            // on logging frames.
                            cursor.Emit(OpCodes.Ldloc, 4);
                            cursor.EmitDelegate<Action<int, List<MoldSpore>>>((int index, List<MoldSpore> spores) => {
                                if (Time.frameCount - _23[5] < cd_23) return;
                                _23[5] = Time.frameCount;
                                Debug.Log("previousSpores[" + index + "]: pos " + spores[index].spawnPosition + ", marked " + spores[index].markedForDestruction + " [NCS:" + cd_23 + "-" + _23[5] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "{0}; {1}; too close?: {2}") {
                        cursor.Index = i + 9;
                        for (var j = 0; j < 9; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_23 != 0) {
                            cursor.Emit(OpCodes.Ldloc, 18);
                            cursor.Emit(OpCodes.Ldloc, 7);
                            cursor.Emit(OpCodes.Ldloc, 23);
                            cursor.EmitDelegate<Action<int, int, bool>>((int index, int nearby, bool tooClose) => {
                                if (Time.frameCount - _23[6] < cd_23) return;
                                _23[6] = Time.frameCount;
                                Debug.Log(index + "; " + nearby + "; too close?: " + tooClose + " [NCS:" + cd_23 + "-" + _23[6] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Adding mold to previously destroyed mold") {
                        // This text is matched even though group 23's help text does not list it.
                        // It is logged under cd_23, using slot 7.
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_23 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _23[7] < cd_23) return;
                                _23[7] = Time.frameCount;
                                Debug.Log("Adding mold to previously destroyed mold" + " [NCS:" + cd_23 + "-" + _23[7] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Spore #{0} of iteration #{1} marked for deletion; \n found spore position?: {2}; \n stemmed from destroyed spore?: {3}; \n too close to other?: {4}") {
                        // The 41 nopped instructions include the inline evaluation of the "stemmed
                        // from destroyed spore" condition. The delegate recomputes it from the
                        // spore list, the iteration index and argument 2 as markedForDestruction
                        // && iteration + 1 == iterations. For example, with 3 iterations, only spores
                        // on the third iteration (iteration = 2) can report true.
                        cursor.Index = i + 41;
                        for (var j = 0; j < 41; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_23 != 0) {
                            cursor.Emit(OpCodes.Ldloc, 18);
                            cursor.Emit(OpCodes.Ldloc, 13);
                            cursor.Emit(OpCodes.Ldloc, 10);
                            cursor.Emit(OpCodes.Ldloc, 4);
                            cursor.Emit(OpCodes.Ldarg_2);
                            cursor.Emit(OpCodes.Ldloc, 23);
                            cursor.EmitDelegate<Action<int, int, bool, List<MoldSpore>, int, bool>>((int sporeIndex, int iteration, bool foundPosition, List<MoldSpore> spores, int iterations, bool tooClose) => {
                                if (Time.frameCount - _23[8] < cd_23) return;
                                _23[8] = Time.frameCount;
                                Debug.Log("Spore #" + sporeIndex + " of iteration #" + iteration + " marked for deletion; \n found spore position?: " + foundPosition + "; \n stemmed from destroyed spore?: " + (spores[sporeIndex].markedForDestruction && iteration + 1 == iterations) + "; \n too close to other?: " + tooClose + " [NCS:" + cd_23 + "-" + _23[8] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Added spore") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_23 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _23[9] < cd_23) return;
                                _23[9] = Time.frameCount;
                                Debug.Log("Added spore" + " [NCS:" + cd_23 + "-" + _23[9] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Growing back mold at index {0}") {
                        cursor.Index = i + 8;
                        for (int j = 0; j < 8; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_23 != 0) {
                            // Local slot 12 is the spore list and local slot 24 is the index. The
                            // logged value is the spore's generationId, not the raw index.
                            cursor.Emit(OpCodes.Ldloc, 12);
                            cursor.Emit(OpCodes.Ldloc, 24);
                            cursor.EmitDelegate<Action<List<MoldSpore>, int>>((List<MoldSpore> spores, int index) => {
                                if (Time.frameCount - _23[10] < cd_23) return;
                                _23[10] = Time.frameCount;
                                Debug.Log("Growing back mold at index " + spores[index].generationId + " [NCS:" + cd_23 + "-" + _23[10] + "]");
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The default cooldown for this group is 0, so by default both hold-interact strings are
        /// removed outright.
        /// </summary>
        private static void hold_interact(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr) {
                    if (il.Instrs[i].Operand.ToString() == "{0}; {1}") {
                        cursor.Index = i + 9;
                        for (var j = 0; j < 9; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_24 != 0) {
                            // The two values of the original "{0}; {1}" line are read from the
                            // instance: specialCharacterAnimation and isLadder.
                            cursor.Emit(OpCodes.Ldarg_0);
                            cursor.EmitDelegate<Action<InteractTrigger>>((InteractTrigger self) => {
                                if (Time.frameCount - _24[0] < cd_24) return;
                                _24[0] = Time.frameCount;
                                Debug.Log(self.specialCharacterAnimation + "; " + self.isLadder + " [NCS:" + cd_24 + "-" + _24[0] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Set on interact early") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_24 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _24[1] < cd_24) return;
                                _24[1] = Time.frameCount;
                                Debug.Log("Set on interact early" + " [NCS:" + cd_24 + "-" + _24[1] + "]");
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Handles five strings, using slots 0 to 4 of _25, while truck_audio uses slot 5.
        /// </summary>
        private static void truck_collect(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr) {
                    if (il.Instrs[i].Operand.ToString() == "Collect items in truck A") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_25 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _25[0] < cd_25) return;
                                _25[0] = Time.frameCount;
                                Debug.Log("Collect items in truck A" + " [NCS:" + cd_25 + "-" + _25[0] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Collect items in truck B; {0}") {
                        cursor.Index = i + 7;
                        for (var j = 0; j < 7; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_25 != 0) {
                            cursor.Emit(OpCodes.Ldloc_0);
                            // Ldloc_0 is taken as the collider array. Only its length is logged.
                            cursor.EmitDelegate<Action<Collider[]>>((Collider[] colliders) => {
                                if (Time.frameCount - _25[1] < cd_25) return;
                                _25[1] = Time.frameCount;
                                Debug.Log("Collect items in truck B; " + colliders.Length + " [NCS:" + cd_25 + "-" + _25[1] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Collect items in truck C; {0}") {
                        cursor.Index = i + 7;
                        for (var j = 0; j < 7; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_25 != 0) {
                            cursor.Emit(OpCodes.Ldloc_1);
                            cursor.EmitDelegate<Action<GrabbableObject>>((GrabbableObject item) => {
                                if (Time.frameCount - _25[2] < cd_25) return;
                                _25[2] = Time.frameCount;
                                // item != null prints True when local 1 holds an object and False
                                // when it is null. The item is not dereferenced, so a null item
                                // does not throw here.
                                Debug.Log("Collect items in truck C; " + (item != null) + " [NCS:" + cd_25 + "-" + _25[2] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "{0}; {1}; {2}") {
                        // The 22 nopped instructions evaluated three booleans inline. The delegate
                        // rebuilds them from the object, the collider array, the loop index and
                        // the vehicle, so the logged values match the original text only while
                        // those locals keep their slots.
                        cursor.Index = i + 22;
                        for (var j = 0; j < 22; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_25 != 0) {
                            cursor.Emit(OpCodes.Ldloc_1);
                            cursor.Emit(OpCodes.Ldloc_0);
                            cursor.Emit(OpCodes.Ldloc_2);
                            cursor.Emit(OpCodes.Ldarg_0);
                            cursor.EmitDelegate<Action<GrabbableObject, Collider[], int, VehicleController>>((GrabbableObject item, Collider[] colliders, int index, VehicleController self) => {
                                if (Time.frameCount - _25[3] < cd_25) return;
                                _25[3] = Time.frameCount;
                                // An item held neither by a player nor by an enemy, whose
                                // collider's parent is the vehicle, logs "True; True; True".
                                Debug.Log((!item.isHeld) + "; " + (!item.isHeldByEnemy) + "; " + (colliders[index].transform.parent == self.transform) + " [NCS:" + cd_25 + "-" + _25[3] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Magneted? : {0}") {
                        cursor.Index = i + 6;
                        for (var j = 0; j < 6; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_25 != 0) {
                            cursor.Emit(OpCodes.Ldarg_0);
                            cursor.EmitDelegate<Action<VehicleController>>((VehicleController self) => {
                                if (Time.frameCount - _25[4] < cd_25) return;
                                _25[4] = Time.frameCount;
                                Debug.Log("Magneted? : " + self.magnetedToShip + " [NCS:" + cd_25 + "-" + _25[4] + "]");
                            });
                        }
                    }
                }
            }
        }
        private static void truck_audio(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr && il.Instrs[i].Operand.ToString() == "Play collision audio with type {0} A") {
                    cursor.Index = i + 5;
                    for (int j = 0; j < 5; j++) {
                        il.Instrs[i + j].OpCode = OpCodes.Nop;
                    }
                    if (cd_25 != 0) {
                        // Ldarg_2 is the second declared parameter, taken as the audio type
                        // number.
                        cursor.Emit(OpCodes.Ldarg_2);
                        cursor.EmitDelegate<Action<int>>((int audioType) => {
                            if (Time.frameCount - _25[5] < cd_25) return;
                            _25[5] = Time.frameCount;
                            Debug.Log("Play collision audio with type " + audioType + " A" + " [NCS:" + cd_25 + "-" + _25[5] + "]");
                        });
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Limits the rope line of ItemDropship.Update. With the default of 300, that is at most
        /// one line every 5 seconds at 60 frames per second.
        /// </summary>
        private static void ropes(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr && il.Instrs[i].Operand.ToString() == "Setting position of ropes") {
                    cursor.Index = i + 2;
                    for (var j = 0; j < 2; j++) {
                        il.Instrs[i + j].OpCode = OpCodes.Nop;
                    }
                    if (cd_26 != 0) {
                        cursor.EmitDelegate<Action>(() => {
                            if (Time.frameCount - _26 < cd_26) return;
                            _26 = Time.frameCount;
                            Debug.Log("Setting position of ropes" + " [NCS:" + cd_26 + "-" + _26 + "]");
                        });
                        break;
                    }
                }
            }
        }
        private static void cavedweller(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr && il.Instrs[i].Operand.ToString() == "Following player, like meter: {0}; decreasing loneliness by {1} * Time.deltaTime") {
                    cursor.Index = i + 17;
                    for (int j = 0; j < 17; j++) {
                        il.Instrs[i + j].OpCode = OpCodes.Nop;
                    }
                    if (cd_27 != 0) {
                        // Ldloc_2 is taken as the player memory entry. The like meter and the
                        // decrease are both computed from it inside the delegate.
                        cursor.Emit(OpCodes.Ldloc_2);
                        cursor.EmitDelegate<Action<BabyPlayerMemory>>((BabyPlayerMemory memory) => {
                            if (Time.frameCount - _27 < cd_27) return;
                            _27 = Time.frameCount;
                            // The loneliness decrease is recomputed here with the constants 0.07
                            // and 0.45. For example, with likeMeter 0.5, the result is deltaTime *
                            // 0.07 / max(1.5, 0.45) = deltaTime * 0.0467. The max keeps the
                            // divisor at 0.45 or above, so a likeMeter of 0 gives deltaTime *
                            // 0.156 instead of a division by zero.
                            Debug.Log("Following player, like meter: " + memory.likeMeter + "; decreasing loneliness by " + (Time.deltaTime * (0.07f / Mathf.Max((memory.likeMeter * 3f), 0.45f))) + " * Time.deltaTime" + " [NCS:" + cd_27 + "-" + _27 + "]");
                        });
                        break;
                    }
                }
            }
        }
        private static void grab(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr && il.Instrs[i].Operand.ToString() == "grabInvalidated: {0}") {
                    // The cursor goes after the six nopped instructions, so the field load and the
                    // delegate run where the original log finished.
                    cursor.Index = i + 6;
                    for (int j = 0; j < 6; j++) {
                        il.Instrs[i + j].OpCode = OpCodes.Nop;
                    }
                    if (cd_28 != 0) {
                        // In the state machine, the player is held in local slot 1, not in
                        // argument 0, so the private grabInvalidated field is loaded through that
                        // local.
                        cursor.Emit(OpCodes.Ldloc_1);
                        cursor.Emit(OpCodes.Ldfld, typeof(PlayerControllerB).GetField("grabInvalidated", BindingFlags.NonPublic | BindingFlags.Instance));
                        cursor.EmitDelegate<Action<bool>>((bool grabinvalidated) => {
                            if (Time.frameCount - _28 < cd_28) return;
                            _28 = Time.frameCount;
                            Debug.Log("grabInvalidated: " + grabinvalidated + " [NCS:" + cd_28 + "-" + _28 + "]");
                        });
                        break;
                    }
                }
            }
        }
        private static void physics(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr && il.Instrs[i].Operand.ToString() == "Got player in physics region: {0}") {
                    cursor.Index = i + 4;
                    for (int j = 0; j < 4; j++) {
                        il.Instrs[i + j].OpCode = OpCodes.Nop;
                    }
                    if (cd_29 != 0) {
                        // Ldloc_1 is taken as the player that the trigger found.
                        cursor.Emit(OpCodes.Ldloc_1);
                        cursor.EmitDelegate<Action<PlayerControllerB>>((PlayerControllerB player) => {
                            if (Time.frameCount - _29 < cd_29) return;
                            _29 = Time.frameCount;
                            // Concatenating the player calls its ToString.
                            Debug.Log("Got player in physics region: " + player + " [NCS:" + cd_29 + "-" + _29 + "]");
                        });
                        break;
                    }
                }
            }
        }
        private static void item_meshes(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                // The match includes the trailing space, because the game concatenates the mesh
                // name onto this prefix, as it does for the teleport line.
                if (il.Instrs[i].OpCode == OpCodes.Ldstr && il.Instrs[i].Operand.ToString() == "DISABLING/ENABLING SKINNEDMESH: ") {
                    cursor.Index = i + 8;
                    for (int j = 0; j < 8; j++) {
                        il.Instrs[i + j].OpCode = OpCodes.Nop;
                    }
                    if (cd_30 != 0) {
                        cursor.Emit(OpCodes.Ldloc_1);
                        cursor.Emit(OpCodes.Ldloc_3);
                        // Local slot 1 is the renderer array and local slot 3 is the loop index.
                        // The default cooldown of 0 removes this string entirely.
                        cursor.EmitDelegate<Action<SkinnedMeshRenderer[], int>>((SkinnedMeshRenderer[] meshes, int index) => {
                            if (Time.frameCount - _30 < cd_30) return;
                            _30 = Time.frameCount;
                            Debug.Log("DISABLING/ENABLING SKINNEDMESH: " + meshes[index].gameObject.name + " [NCS:" + cd_30 + "-" + _30 + "]");
                        });
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Hooks SprayPaintItem.LateUpdate, which runs once per frame while spraying. That is why
        /// this single string gets its own group, separate from the activation strings in spray_2.
        /// </summary>
        private static void spray_1(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr && il.Instrs[i].Operand.ToString() == "Spraying, depleting tank") {
                    cursor.Index = i + 2;
                    for (var j = 0; j < 2; j++) {
                        il.Instrs[i + j].OpCode = OpCodes.Nop;
                    }
                    if (cd_31 != 0) {
                        cursor.EmitDelegate<Action>(() => {
                            // At the default of 600 and 60 frames per second, spraying for 10
                            // seconds gives one or two lines instead of 600.
                            if (Time.frameCount - _31 < cd_31) return;
                            _31 = Time.frameCount;
                            Debug.Log("Spraying, depleting tank" + " [NCS:" + cd_31 + "-" + _31 + "]");
                        });
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Handles four strings in ItemActivate, using slots 0 to 3 of _32. spray_1 uses the
        /// separate field _31.
        /// </summary>
        private static void spray_2(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr) {
                    if (il.Instrs[i].Operand.ToString() == "Start using spray") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_32 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _32[0] < cd_32) return;
                                _32[0] = Time.frameCount;
                                Debug.Log("Start using spray" + " [NCS:" + cd_32 + "-" + _32[0] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Spray empty") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_32 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _32[1] < cd_32) return;
                                _32[1] = Time.frameCount;
                                Debug.Log("Spray empty" + " [NCS:" + cd_32 + "-" + _32[1] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Spray not empty") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_32 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _32[2] < cd_32) return;
                                _32[2] = Time.frameCount;
                                Debug.Log("Spray not empty" + " [NCS:" + cd_32 + "-" + _32[2] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Stop using spray") {
                        cursor.Index = i + 2;
                        for (var j = 0; j < 2; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_32 != 0) {
                            cursor.EmitDelegate<Action>(() => {
                                if (Time.frameCount - _32[3] < cd_32) return;
                                _32[3] = Time.frameCount;
                                Debug.Log("Stop using spray" + " [NCS:" + cd_32 + "-" + _32[3] + "]");
                            });
                        }
                    }
                }
            }
        }
        private static void flashlight(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr) {
                    if (il.Instrs[i].Operand.ToString() == "Flashlight click. playerheldby null?: {0}") {
                        cursor.Index = i + 8;
                        for (var j = 0; j < 8; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_33 != 0) {
                            // Ldarg_0 passes the flashlight, and its holder field is read inside
                            // the delegate.
                            cursor.Emit(OpCodes.Ldarg_0);
                            cursor.EmitDelegate<Action<FlashlightItem>>((FlashlightItem self) => {
                                if (Time.frameCount - _33[0] < cd_33) return;
                                _33[0] = Time.frameCount;
                                // The value logged is playerHeldBy != null, computed by the
                                // delegate itself.
                                Debug.Log("Flashlight click. playerheldby null?: " + (self.playerHeldBy != null) + " [NCS:" + cd_33 + "-" + _33[0] + "]");
                            });
                        }
                    } else if (il.Instrs[i].Operand.ToString() == "Flashlight being disabled or enabled: {0}") {
                        cursor.Index = i + 5;
                        for (var j = 0; j < 5; j++) {
                            il.Instrs[i + j].OpCode = OpCodes.Nop;
                        }
                        if (cd_33 != 0) {
                            // Ldarg_1 is the first declared parameter, taken as the on or off
                            // flag.
                            cursor.Emit(OpCodes.Ldarg_1);
                            cursor.EmitDelegate<Action<bool>>((bool on) => {
                                if (Time.frameCount - _33[1] < cd_33) return;
                                _33[1] = Time.frameCount;
                                Debug.Log("Flashlight being disabled or enabled: " + on + " [NCS:" + cd_33 + "-" + _33[1] + "]");
                            });
                        }
                    }
                }
            }
        }
        private static void item_used(ILContext il) {
            var cursor = new ILCursor(il);
            for (int i = 0; i < il.Instrs.Count; i++) {
                if (il.Instrs[i].OpCode == OpCodes.Ldstr && il.Instrs[i].Operand.ToString() == "Is being used set to {0} by RPC") {
                    cursor.Index = i + 5;
                    for (int j = 0; j < 5; j++) {
                        il.Instrs[i + j].OpCode = OpCodes.Nop;
                    }
                    if (cd_34 != 0) {
                        // Ldarg_1 is the first declared parameter of the RPC, taken as the new
                        // value of the used flag. One timer, _34, covers every item.
                        cursor.Emit(OpCodes.Ldarg_1);
                        cursor.EmitDelegate<Action<bool>>((bool used) => {
                            if (Time.frameCount - _34 < cd_34) return;
                            _34 = Time.frameCount;
                            Debug.Log("Is being used set to " + used + " by RPC" + " [NCS:" + cd_34 + "-" + _34 + "]");
                        });
                        break;
                    }
                }
            }
        }
    }
}
