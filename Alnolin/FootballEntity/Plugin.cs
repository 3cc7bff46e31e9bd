/*
 * Sets up the mod: it adds a haunting entity and a toy-train scrap item to the game. Awake loads
 * the assets from one bundle and binds the language, streamer, per-risk rarity and per-action
 * weight settings. It then registers the enemy and item as network prefabs and applies the Harmony
 * patches last. The StartOfRound patch puts the entity and item into each moon's spawn lists,
 * using the rarity entries that Awake built. The Terminal patch adds the entity's bestiary file
 * and ties the entity's scan node to it. Both patches read statics that Awake fills.
 */
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using HarmonyLib;
using Alnolin.FootballEntity.Compatibility;
using Alnolin.FootballEntity.Language;
using LethalConfig;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using Lang = Alnolin.FootballEntity.Language.Lang;

namespace Alnolin.FootballEntity
{
    [BepInPlugin(pluginGUID, pluginName, pluginVersion)]
    [CompatibleDependency("com.weliveinasociety.CustomEmotesAPI", typeof(CustomEmotesAPI_Compatibility))]
    [CompatibleDependency("ainavt.lc.lethalconfig", typeof(LethalConfigUtils))]
    public class Plugin : BaseUnityPlugin
    {
        public const string pluginGUID = "Alnolin.FootballEntity";
        public const string pluginName = "FootballEntity";
        public const string pluginVersion = "1.1.11";

        public static readonly Harmony harmony = new Harmony(pluginGUID);
        internal static readonly Assets assets = new Assets(".bundle");

        // Assets
        public static EnemyType EnemyDef { get; private set; }
        public static TerminalKeyword EnemyKeyword { get; private set; }
        public static TerminalNode EnemyNode { get; private set; }
        public static Item ItemDef { get; private set; }
        public static GameObject SSPrefab { get; private set; }

        // Language
        public static LanguageDatabase LangDatabase { get; private set; }
        public static ConfigEntry<string> LanguageKey { get; private set; }

        // Streamer
        public static ConfigEntry<bool> StreamerMode { get; private set; }

        void Awake()
        {
            Log.Source = Logger;

            // Handles the CompatibleDependency attributes on this class (CustomEmotesAPI and
            // LethalConfig) before their compatibility types are used below.
            CompatibleDependencyAttribute.Init(this);

            // Assets
            EnemyDef = assets.LoadByName<EnemyType>("Football.asset");
            EnemyKeyword = assets.LoadByName<TerminalKeyword>("FootballKeyword.asset");
            EnemyNode = assets.LoadByName<TerminalNode>("FootballNode.asset");
            ItemDef = assets.LoadByName<Item>("ToyTrain.asset");
            SSPrefab = assets.LoadByName<GameObject>("SSContainerUI.prefab");

            // Language
            LangDatabase = assets.LoadByName<LanguageDatabase>("LanguageDatabase.asset");
            string[] langKeys = LangDatabase.Packs.Select(v => v.Key).ToArray();
            var acceptableKeys = new AcceptableValueList<string>(langKeys);

            // The default is the system's two-letter language code when a pack has that key.
            // Otherwise it is the database's default pack.
            string defaultKey = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            if (Array.IndexOf(langKeys, defaultKey) < 0)
                defaultKey = LangDatabase.Default.Key;

            var languageEntry = Config.Bind("General", "Language Key", defaultKey, new ConfigDescription(
                "Changes the language for the displayed messages.",
                acceptableKeys));

            LanguageKey = LethalConfigUtils.Register(languageEntry);

            // The preview button is added only when LethalConfig is present, and it invokes
            // Lang.TestLanguageAudio.
            if (LethalConfigUtils.Enabled)
                LethalConfigUtils.AddButton(Lang.TestLanguageAudio, "General", "Language Key", "Play an example audio clip to test the current language.", "Preview Language Audio");

            // Streamer Mode
            StreamerMode = LethalConfigUtils.Register(
                Config.Bind("General", "Streamer Mode", false,
                "Disables the playable music in this mod with an 8Bit version of the Drop Ship store song."));

            // Assign custom spawn rarity per risk level
            foreach (var riskLevel in RiskDefaults.Keys.ToArray())
            {
                // Each risk level gets its own config entry, seeded from the table below. For
                // example, 'Risk Level A' defaults to 12. The entry is wrapped with EnemyDef into
                // the object that is later added to the moons.
                var pair = RiskDefaults[riskLevel];
                var rarityEntry = LethalConfigUtils.Register(Config.Bind("Spawn Rarity Per Risk Level", "Risk Level " + riskLevel, pair.Item1, pair.Item2));
                RiskToRarity[riskLevel] = DynamicEnemyWithRarity.From(rarityEntry, EnemyDef);
            }

            // The defaults are released once they are bound. From here on RiskToRarity holds
            // everything the spawn patch needs, so this loop can run only once.
            RiskDefaults.Clear();
            RiskDefaults = null;

            // Each Simon Says action gets its weight entry; the entity draws with these weights.
            foreach (var action in EnemyDef.enemyPrefab.GetComponent<FootballAI>().ActionInfos)
                action.BindConfig(Config);

            // Netcode setup and prefab registration come before PatchAll, so every static the
            // patches read is already set.
            NetcodeUtils.InitNetcode(harmony);
            NetcodeUtils.RegisterNetworkPrefab(EnemyDef);
            NetcodeUtils.RegisterNetworkPrefab(ItemDef);
            harmony.PatchAll();

            Debug.Log("[F] Loaded.");
        }

        /// <summary>
        /// Holds the default rarity and config description for each moon risk-level string. 'Other'
        /// is the fallback for unlisted levels.
        /// </summary>
        static Dictionary<string, Tuple<int, string>> RiskDefaults = new Dictionary<string, Tuple<int, string>>
        {
            { "D"    , new (3   , "Spawn rarity for moons with a Risk Level of 'D'") },
            { "C"    , new (4   , "Spawn rarity for moons with a Risk Level of 'C'") },
            { "B"    , new (6   , "Spawn rarity for moons with a Risk Level of 'B'") },
            { "A"    , new (12  , "Spawn rarity for moons with a Risk Level of 'A'") },
            { "S"    , new (24  , "Spawn rarity for moons with a Risk Level of 'S'") },
            { "S+"   , new (30  , "Spawn rarity for moons with a Risk Level of 'S+'") },
            { "SSS"  , new (40  , "Spawn rarity for modded moons with a Risk Level of 'SSS'.") },
            { "Other", new (18  , "Spawn rarity for moons with an unkown Risk Level or any other Risk Level.") },
        };

        /// <summary>
        /// Has one entry per key above, including 'Other', which RegisterSpawnables needs as its
        /// fallback.
        /// </summary>
        static readonly Dictionary<string, DynamicEnemyWithRarity> RiskToRarity = new Dictionary<string, DynamicEnemyWithRarity>();

        [HarmonyPatch(typeof(StartOfRound))]
        internal class StartOfRoundPatch
        {
            /// <summary>
            /// Adds the entity and the toy train to every moon whose risk level is not 'Safe'.
            /// Anything already present is skipped, so repeated calls add nothing twice.
            /// </summary>
            internal static void RegisterSpawnables(StartOfRound __instance)
            {
                if (!__instance) return;

                foreach (SelectableLevel moon in __instance.levels)
                {
                    // Moons rated exactly 'Safe' get neither the entity nor scrap, and they never
                    // reach the item-list check below.
                    if (moon.riskLevel == "Safe")
                        continue;

                    if (!moon.Enemies.Any(e => e.enemyType == EnemyDef))
                    {
                        // Unlisted risk strings use 'Other'. For example, a moon rated 'X' gets
                        // rarity 18 by default.
                        var enemyToSpawn = RiskToRarity.ContainsKey(moon.riskLevel) ? RiskToRarity[moon.riskLevel] : RiskToRarity["Other"];
                        moon.Enemies.Add(enemyToSpawn);
                    }

                    // Scrap is added only where scrap entries already exist, because its rarity
                    // comes from their average.
                    if (moon.spawnableScrap != null && moon.spawnableScrap.Count > 0)
                    {
                        if (!moon.spawnableScrap.Any(x => x?.spawnableItem == ItemDef))
                        {
                            // Null entries count as 0. The average is rounded and then
                            // integer-divided by 4: rarities 10, 20 and a null average 10, which
                            // gives 2, while an average of 13.4 rounds to 13, which gives 3.
                            int averageRarity = (int)Mathf.Round((float)moon.spawnableScrap.Select(s => s == null ? 0 : s.rarity).Average()) / 4;

                            var scrap = new SpawnableItemWithRarity
                            {
                                spawnableItem = ItemDef,
                                rarity = averageRarity
                            };

                            moon.spawnableScrap.Add(scrap);
                        }
                    }

                    if (!__instance.allItemsList.itemsList.Contains(ItemDef))
                        __instance.allItemsList.itemsList.Add(ItemDef);
                }
            }

            /// <summary>
            /// Resumes after numFrames + 1 frames and then repeats the registration if the
            /// StartOfRound still exists. For example, a call on frame 100 with 5 resumes on frame
            /// 106.
            /// </summary>
            static IEnumerator DelayedPatch(int numFrames, StartOfRound __instance)
            {
                int targetFrames = Time.frameCount + numFrames + 1;

                while (Time.frameCount < targetFrames)
                {
                    yield return null;
                }

                if (!__instance) yield break;

                Debug.Log("[F] Registering spawnables in instance 'delayed'.");
                RegisterSpawnables(__instance);
            }

            [HarmonyPatch("Awake")]
            [HarmonyPostfix, HarmonyWrapSafe]
            internal static void AwakePatch(ref StartOfRound __instance)
            {
                FootballAI.LastHauntedID = -1;
                Debug.Log("[F] Registering spawnables in instance.");
                RegisterSpawnables(__instance);
                // Registration runs now and again five frames later. The presence checks in
                // RegisterSpawnables keep the second pass from adding duplicates.
                __instance.StartCoroutine(DelayedPatch(5, __instance));
            }
            [HarmonyPatch("ShipLeave")]
            [HarmonyPostfix]
            internal static void ShipLeavePatch()
            {
                Debug.Log("[F] The ship is leaving.................");
                // Clearing this static flag lets a toy train force one more entity spawn in the
                // next round.
                TrainProp.wasSpawnedThisRound = false;
            }
        }
        [HarmonyPatch(typeof(Terminal))]
        internal class TerminalPatch
        {
            /// <summary>
            /// Runs before Terminal.Start. If a file with the same creature name already exists,
            /// the patch returns early, so the entries are added only once.
            /// </summary>
            [HarmonyPatch("Start")]
            [HarmonyPrefix]
            static void StartPatch(ref Terminal __instance)
            {
                TerminalNode enemyFileNode = EnemyNode;
                // First throws if there is no 'info' keyword.
                TerminalKeyword infoKeyword = __instance.terminalNodes.allKeywords.First(k => k.word == "info");

                bool alreadyExists = __instance.enemyFiles.Any(x => x.creatureName == enemyFileNode.creatureName);
                if (alreadyExists) { return; }

                TerminalKeyword enemyKeyword = EnemyKeyword;
                enemyKeyword.defaultVerb = infoKeyword;

                List<TerminalKeyword> keywordsList = __instance.terminalNodes.allKeywords.ToList();
                if (!keywordsList.Any((TerminalKeyword x) => x.word == enemyKeyword.word))
                {
                    keywordsList.Add(enemyKeyword);
                    __instance.terminalNodes.allKeywords = keywordsList.ToArray();
                }

                List<CompatibleNoun> nounsList = infoKeyword.compatibleNouns.ToList();
                if (!nounsList.Any(x => x.noun.word == enemyKeyword.word))
                {
                    nounsList.Add(new CompatibleNoun { noun = enemyKeyword, result = enemyFileNode });
                }
                infoKeyword.compatibleNouns = nounsList.ToArray();

                // The ID equals the index the file gets when it is added next. For example, with
                // 20 existing files the ID is 20.
                enemyFileNode.creatureFileID = __instance.enemyFiles.Count;
                __instance.enemyFiles.Add(enemyFileNode);

                // The first ScanNodeProperties under the enemy prefab gets the same ID, which
                // links scans of the entity to this file.
                EnemyDef.enemyPrefab.GetComponentInChildren<ScanNodeProperties>().creatureScanID = enemyFileNode.creatureFileID;
            }
        }
    }
}
