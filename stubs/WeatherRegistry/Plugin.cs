// Stand-in for the weather registry's plug-in: when a moon loads, the sun animator is overridden for its weather.
using BepInEx;
using HarmonyLib;
using WeatherRegistry.Patches;

namespace WeatherRegistry
{
    [BepInPlugin(ModGUID, ModName, ModVersion)]
    public class Plugin : BaseUnityPlugin
    {
        public const string ModGUID = "mrov.WeatherRegistry";
        public const string ModName = "WeatherRegistry";
        public const string ModVersion = "0.3.0";

        private void Awake()
        {
            new Harmony(ModGUID).PatchAll(typeof(Plugin));
        }

        [HarmonyPatch(typeof(RoundManager), nameof(RoundManager.LoadNewLevel))]
        [HarmonyPostfix]
        private static void LevelLoaded(SelectableLevel newLevel)
        {
            SunAnimator.OverrideSunAnimator(newLevel.currentWeather);
        }
    }
}
