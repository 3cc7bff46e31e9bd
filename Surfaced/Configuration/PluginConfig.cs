/*
 * Binds each of the plugin's settings into a BepInEx config file and keeps the returned entries in
 * public fields, so other code reads them through their Value. The constructor makes all Bind
 * calls in one pass. Each call either loads the text already saved under the same section and key,
 * or creates the entry with the default and description given here. The constructor ends by
 * deleting every saved key that no Bind call claimed. Entries are matched by their exact section
 * and key text, so renaming either one drops a player's saved value on the next load and puts the
 * default in its place.
 */
using BepInEx.Configuration;
using System;
using System.Reflection;

namespace Surfaced.Configuration {
    public class PluginConfig {
        /// <summary>
        /// Each field holds the entry object that Bind returned, not a copy of its value, so
        /// reading Value gives the entry's current setting, including any change made to it after
        /// startup.
        /// </summary>
        public ConfigEntry<string> BruceSpawnWeight;
        public ConfigEntry<int> BruceMaxSpawn;
        public ConfigEntry<int> BruceSmallRangeHealthThreshold;
        public ConfigEntry<float> BruceSmallRange;
        public ConfigEntry<int> BruceMediumRangeHealthThreshold;
        public ConfigEntry<float> BruceMediumRange;
        public ConfigEntry<int> BruceBigRangeHealthThreshold;
        public ConfigEntry<float> BruceBigRange;
        public ConfigEntry<float> BrucePickleRange;
        public ConfigEntry<bool> BruceBlahaj;
        /// <summary>
        /// The key and description call this a scrap spawn weight and leave out the moon list
        /// wording that the enemy weights carry, though its default uses the same Name:weight form.
        /// </summary>
        public ConfigEntry<string> BlahuceSpawnWeight;
        public ConfigEntry<string> MantisSpawnWeight;
        public ConfigEntry<int> MantisGroupSize;
        public ConfigEntry<int> MantisMaxSpawn;
        public ConfigEntry<int> SeamineAbundance;
        public ConfigEntry<string> UrchinSpawnWeight;
        public ConfigEntry<float> UrchinGrowthRate;
        public ConfigEntry<float> UrchinMaxGrowth;
        public ConfigEntry<float> UrchinMinGrowth;
        public ConfigEntry<bool> UrchinAggressive;
        public ConfigEntry<float> UrchinShipPadding;
        public ConfigEntry<bool> ScaryMode;
        public ConfigEntry<string> ScarySpawnWeight;
        public ConfigEntry<int> MaxUrchinCount;
        public ConfigEntry<int> BellCrabScrapMinimumValue;
        public ConfigEntry<int> BellCrabScrapMaximumValue;
        public ConfigEntry<int> BellCrabDamageValue;
        public ConfigEntry<string> BellCrabSpawnWeight;
        public ConfigEntry<int> BellCrabMaxSpawn;
        public ConfigEntry<string> HorseSpawnWeight;
        public ConfigEntry<string> ClownSpawnWeight;
        public ConfigEntry<int> HorseMaxSpawn;
        /// <summary>
        /// Despite its name, this field is bound under the ClownHornFish section with the key
        /// "ClownHornFish Max Spawn".
        /// </summary>
        public ConfigEntry<int> NemoMaxSpawn;
        /// <summary>
        /// The pickle price and toggle are declared among the ClownHornFish fields, but they are
        /// bound in the Bruce section.
        /// </summary>
        public ConfigEntry<int> PicklePrice;
        public ConfigEntry<bool> PickleToggle;
        public ConfigEntry<int> BuffTimerMin;
        public ConfigEntry<int> BuffTimerMax;
        public ConfigEntry<int> DebuffChance;
        /// <summary>
        /// Stored under the Super Scary Mode section with the key "Murder Bird Spawn weight"; the
        /// field name and the key text differ.
        /// </summary>
        public ConfigEntry<string> RalvaviaSpawnWeight;
        public ConfigEntry<int> SeamineSoundMin;
        public ConfigEntry<int> SeamineSoundMax;
        public ConfigEntry<int> ScarySoundMin;
        public ConfigEntry<int> ScarySoundMax;
        public ConfigEntry<int> ClownHornHealth;
        public ConfigEntry<bool> SqueezeEnable;
        public ConfigEntry<bool> KillEnemies;
        public ConfigEntry<int> BerthaAbundance;
        public ConfigEntry<float> BerthaInstakillRange;
        public ConfigEntry<float> BerthaSightKillRange;
        public ConfigEntry<float> BerthaKnockbackRange;
        public ConfigEntry<int> Knockbackmultiplier;


        /// <summary>
        /// A Bind whose section and key are already in the file parses that saved text into the
        /// entry's type; a key not yet in the file takes the default given here. The call order
        /// matters only in that ClearUnusedEntries must run after the last Bind.
        /// </summary>
        public PluginConfig(ConfigFile cfg) {
            //bruce
            BruceSpawnWeight = cfg.Bind(
                "Bruce",
                "Bruce Spawn weight",
                "All:70",
                "The spawn weight of Bruce (0 to 100) and the moons that the enemy can spawn on, in the form of a comma separated list of selectable level names and a weight value (e.g. \"ExperimentationLevel:300,DineLevel:20,RendLevel:10,Modded:10\")\r\nThe following strings: \"All\", \"Vanilla\", \"Modded\" are also valid.");
            BruceMaxSpawn = cfg.Bind("Bruce", "Bruce Max Spawn", 1, "Maximum number of Bruce that can spawn on a map");
            // Each threshold and range is a separate entry. With the defaults the thresholds fall
            // (80, 50, 20) while the ranges grow (60, 80, 120). A player at 40 health is therefore
            // under both the Small and the Medium threshold, and nothing here decides which range
            // applies.
            BruceSmallRangeHealthThreshold = cfg.Bind("Bruce", "Small Range, Health Threshold", 80, "The small range will be activated if a player's health is below the number in this config.");
            BruceSmallRange = cfg.Bind("Bruce", "Small Detection Range", 60f, "How far Bruce will chase a player if their health is under the Small range threshold");
            BruceMediumRangeHealthThreshold = cfg.Bind("Bruce", "Medium Range, Health Threshold", 50, "The Medium range will be activated if a player's health is below the number in this config.");
            BruceMediumRange = cfg.Bind("Bruce", "Medium Detection Range", 80f, "How far Bruce will chase a player if their health is under the Medium range threshold");
            BruceBigRangeHealthThreshold = cfg.Bind("Bruce", "Big Range, Health Threshold", 20, "The Big range will be activated if a player's health is below the number in this config.");
            BruceBigRange = cfg.Bind("Bruce", "Big Detection Range", 120f, "How far Bruce will chase a player if their health is under the Big range threshold");
            BrucePickleRange = cfg.Bind("Bruce", "Bruce Pickle Range", 16f, "How far Bruce will follow a pickle on a stick");
            PicklePrice = cfg.Bind("Bruce", "Pickle on a Stick shop price", 400, "Price of Bruce's favorite treat");
            PickleToggle = cfg.Bind("Bruce", "Pickle on a Stick toggle", true, "Enable Pickle on a Stick in the store");
            BruceBlahaj = cfg.Bind("Bruce", "Bruce Blahajified", false, "Make bruce blahajified");

            //blahuce
            BlahuceSpawnWeight = cfg.Bind("Blahuce", "Blahuce Scrap spawnweight", "All:10", "Spawnweight for blahuce");
            
            //mantis shrimp
            MantisSpawnWeight = cfg.Bind(
                "Mantis Shrimp", 
                "Mantis Shrimp Spawn weight", 
                "All:70",
                "The spawn weight of Mantis Shrimps (0 to 100) and the moons that the enemy can spawn on, in the form of a comma separated list of selectable level names and a weight value (e.g. \"ExperimentationLevel:300,DineLevel:20,RendLevel:10,Modded:10\")\r\nThe following strings: \"All\", \"Vanilla\", \"Modded\" are also valid.");
            // Worked with the defaults: a group size of 1 gives 2 shrimp per group, and
            // MantisMaxSpawn (8) is a separate per-map cap on the total.
            MantisGroupSize = cfg.Bind("Mantis Shrimp", "Mantis Shrimp Spawn Group Size", 1, "The number of Mantis Shrimp that spawn along side the first one. This number + 1 = Total Shrimp.");
            MantisMaxSpawn = cfg.Bind("Mantis Shrimp", "Total Mantis Shrimp allowed", 8, "The max amount of Mantis Shrimps that can spawn on a map.");

            //seamine
            SeamineAbundance = cfg.Bind("Seamine", "Seamine Abundance", 10, "The max amount of Seamines that can spawn on a map.");
            // Minimum and maximum are bound on their own and nothing here compares them, so a
            // saved minimum above its maximum is kept as typed. The same holds for the Bell Crab
            // value pair, the ClownHornFish timers and the Scary sound times.
            SeamineSoundMin = cfg.Bind("Seamine", "Seamine Sound Minimum Time", 10, "The min amount of seconds before a Seamine beeps.");
            SeamineSoundMax = cfg.Bind("Seamine", "Seamine Sound Maximum Time", 15, "The max amount of seconds before a Seamine beeps.");

            //big bertha
            BerthaAbundance = cfg.Bind("BigBertha", "BigBertha Abundance", 3, "The max amount of Big Berthas that can spawn on a map.");
            
            // With the defaults the three radii nest as 17 < 45 < 95. A point 30 away is outside
            // the through-wall radius, inside the line-of-sight radius and inside the knockback
            // radius.
            BerthaInstakillRange = cfg.Bind("BigBertha", "Instakill through walls radius", 17f, "The distance at which the explosion will kill you even though walls.");
            BerthaSightKillRange = cfg.Bind("BigBertha", "Instakill Line of sight radius", 45f, "The distance at which the explosion will kill you if you have line of sight with the bomb.");
            BerthaKnockbackRange = cfg.Bind("BigBertha", "Knockback Radius", 95f, "The distance at which the explosion will knock you back if you have line of sight with the bomb.");
            KillEnemies = cfg.Bind("BigBertha", "Kill Enemies", true, "Should the explosion kill enemies?");
            // This is an int entry, so the knockback force can only hold whole numbers.
            Knockbackmultiplier = cfg.Bind("BigBertha", "Knockback force", 750, "Force of the knockback from the explosion, if this number is too high, it will send players through the map.");

            //urchin
            UrchinSpawnWeight = cfg.Bind(
                "Urchin", 
                "Urchin Spawn weight", 
                "All:90", 
                "The spawn weight of Urchins (0 to 100) and the moons that the enemy can spawn on, in the form of a comma separated list of selectable level names and a weight value (e.g. \"ExperimentationLevel:300,DineLevel:20,RendLevel:10,Modded:10\")\r\nThe following strings: \"All\", \"Vanilla\", \"Modded\" are also valid.");
            MaxUrchinCount = cfg.Bind(
                "Urchin",
                "Max Urchins allowed on Moon",
                50,
                "Max Urchins allowed on Moon.");
            // 0.1f/4 is evaluated once to 0.025f, the value the description quotes as its default.
            // Worked: 0.025 × 120 s gives 3 units of growth, and doubling it gives 0.05 × 60 s,
            // the same 3 in half the time. If the expression changes, the description text no
            // longer matches it.
            UrchinGrowthRate = cfg.Bind(
                "Urchin", 
                "Urchin Growth Rate", 
                (0.1f/4), 
                "Growth per second. Default value results in a split every 2 minutes. Double it for 1 minute. Halve it for 4 minutes. Default:0.025");
            // The maximum (7) and minimum (4) sizes are separate entries; nothing here keeps the
            // minimum below the maximum.
            UrchinMaxGrowth = cfg.Bind(
                "Urchin", 
                "Urchin Max Growth", 
                7f, 
                "Urchin Maximum Size to reach before splitting.");
            UrchinMinGrowth = cfg.Bind(
                "Urchin", 
                "Urchin Min Growth",
                4f, 
                "Urchin Minimum Size to reach before splitting.");
            // A float in metres that widens the ship bounds by the given amount; the default is 2.
            UrchinShipPadding = cfg.Bind(
                "Urchin", 
                "Urchin Ship Bounds in Meters", 
                2f, 
                "Expands the Ship Bounds Urchins consider when picking a destination. Urchins are not allowed to pick a destination within the ship bounds. Will NOT prevent them from pathing thru to get to their destination or pushing each other inside the bounds. Expanding this should lessen the speed at which they swarm the ship. Default:2.0");
            UrchinAggressive = cfg.Bind(
                "Urchin", 
                "Urchin Aggressive", 
                true, 
                "If True, Urchins will be more aggressive and target players more leading to more clumping behaviour.");
             
            //Bell Crab
            BellCrabSpawnWeight = cfg.Bind("Bell Crab", "Bell Crab Spawn weight", "All:50", "The spawn weight of Bell Crabs (0 to 100) and the moons that the enemy can spawn on, in the form of a comma separated list of selectable level names and a weight value (e.g. \"ExperimentationLevel:300,DineLevel:20,RendLevel:10,Modded:10\")\r\nThe following strings: \"All\", \"Vanilla\", \"Modded\" are also valid.");
            BellCrabMaxSpawn = cfg.Bind("Bell Crab", "Bell Crab Max Spawn", 5, "The max amount of Bell Crabs that can spawn on a map.");
            BellCrabScrapMinimumValue = cfg.Bind("Bell Crab", "Bell Crab Scrap Minimum Value", 80, "The minimum value a Bell Crab Scrap can be worth.");
            BellCrabScrapMaximumValue = cfg.Bind("Bell Crab", "Bell Crab Scrap Maximum Value", 112, "The maximum value a Bell Crab Scrap can be worth.");
            BellCrabDamageValue = cfg.Bind("Bell Crab", "Bell Crab Damage Value", 10, "The amount of damage you will take when a Bell Crab snips you.");

            //Horse shoot cave crab
            HorseSpawnWeight = cfg.Bind("Horse", "Horse Spawn weight", "All:60", "The spawn weight of Horses (0 to 100) and the moons that the enemy can spawn on, in the form of a comma separated list of selectable level names and a weight value (e.g. \"ExperimentationLevel:300,DineLevel:20,RendLevel:10,Modded:10\")\r\nThe following strings: \"All\", \"Vanilla\", \"Modded\" are also valid.");
            HorseMaxSpawn = cfg.Bind("Horse", "HorseShootCrab Max Spawn", 7, "The max amount of HorseShoot Crabs that can spawn on a map.");

            //clownhorn fish
            ClownSpawnWeight = cfg.Bind("ClownHornFish", "ClownHornFish Spawn weight", "All:50", "The spawn weight of ClownHornFish (0 to 100) and the moons that the enemy can spawn on, in the form of a comma separated list of selectable level names and a weight value (e.g. \"ExperimentationLevel:300,DineLevel:20,RendLevel:10,Modded:10\")\r\nThe following strings: \"All\", \"Vanilla\", \"Modded\" are also valid.");
            NemoMaxSpawn = cfg.Bind("ClownHornFish", "ClownHornFish Max Spawn", 1, "The max amount of ClownHornFish that can spawn on a map.");
            ClownHornHealth = cfg.Bind("ClownHornFish", "ClownHornFish Health", 2, "How many hits it takes to kill the Doot doot fish.");
            SqueezeEnable = cfg.Bind("ClownHornFish", "Enable Squeeze", true, "Enable the ability to squeeze the Clownhorn fish");
            BuffTimerMin = cfg.Bind("ClownHornFish", "ClownHornFish Min Timer", 20, "How many seconds, minimum it takes for the clownfish to buff");
            BuffTimerMax = cfg.Bind("ClownHornFish", "ClownHornFish Max Timer", 60, "How many seconds, maximum it takes for the clownfish to buff");
            DebuffChance = cfg.Bind("ClownHornFish", "ClownHornFish Debuff chance", 15, "Chance for the clownhorn fish to give a debuff, goes from 0 to 100");

            //super scary mode

            ScaryMode = cfg.Bind("Super Scary Mode", "Super Scary Mode", false, "Not for the weak, set to true or false.");
            RalvaviaSpawnWeight = cfg.Bind("Super Scary Mode", "Murder Bird Spawn weight", "All:10", "Spawnweight for the Murder Bird");
            ScarySpawnWeight = cfg.Bind("Super Scary Mode", "Scary Spawn weight (Super scary mode only)", "All:30", "The spawn weight of Scary (0 to 100) and the moons that the enemy can spawn on, in the form of a comma separated list of selectable level names and a weight value (e.g. \"ExperimentationLevel:300,DineLevel:20,RendLevel:10,Modded:10\")\r\nThe following strings: \"All\", \"Vanilla\", \"Modded\" are also valid.");
            ScarySoundMin = cfg.Bind("Super Scary Mode", "Scary Minimum sound time", 10, "The min amount of seconds before Scary spooks.");
            ScarySoundMax = cfg.Bind("Super Scary Mode", "Scary Maximum sound time", 30, "The max amount of seconds before a Scary spooks.");

            // This call must come after every Bind. In BepInEx, Bind takes its key's saved text
            // out of the orphaned set, so clearing the set earlier would also throw away values
            // for entries not yet bound and reset them to defaults.
            ClearUnusedEntries(cfg);
        }
        private void ClearUnusedEntries(ConfigFile cfg) {
            // Normally, old unused config entries don't get removed, so we do it with this piece of code.
            PropertyInfo orphanedEntriesProp = cfg.GetType().GetProperty("OrphanedEntries", BindingFlags.NonPublic | BindingFlags.Instance);
            // OrphanedEntries maps each section/key pair read from the file to its raw text. After
            // all the Bind calls, only keys that nothing bound are left in it. The cast requires
            // the property to be exactly this dictionary type.
            var orphanedEntries = (System.Collections.Generic.Dictionary<ConfigDefinition, string>)orphanedEntriesProp.GetValue(cfg, null);
            orphanedEntries.Clear(); // Clear orphaned entries (Unbinded/Abandoned entries)
            // Save writes out the bound entries together with whatever is still in the orphaned
            // set. Because that set is now empty, the unclaimed keys disappear from disk, and keys
            // that were new are written with their defaults.
            cfg.Save(); // Save the config file
        }
    }
}
