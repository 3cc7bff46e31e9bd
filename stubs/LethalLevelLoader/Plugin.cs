// Stand-in for the level-loading library's plug-in: fires the level events of the extended level whose moon loads.
using BepInEx;
using HarmonyLib;

namespace LethalLevelLoader
{
    [BepInPlugin(ModGUID, ModName, ModVersion)]
    public class Plugin : BaseUnityPlugin
    {
        public const string ModGUID = "imabatby.lethallevelloader";
        public const string ModName = "LethalLevelLoader";
        public const string ModVersion = "1.3.13";

        private void Awake()
        {
            new Harmony(ModGUID).PatchAll(typeof(Plugin));
        }

        [HarmonyPatch(typeof(RoundManager), nameof(RoundManager.LoadNewLevel))]
        [HarmonyPostfix]
        private static void LevelLoaded(SelectableLevel newLevel)
        {
            foreach (var mod in AssetBundleLoader.ExtendedMods)
                foreach (var level in mod.ExtendedLevels)
                    if (level.SelectableLevel == newLevel) level.LevelEvents.onLevelLoaded.Invoke();
        }
    }
}
