/*
 * Relays WeatherRegistry's sun animator override: a Harmony postfix raises
 * WeatherChangedButActually each time that method finishes.
 */
namespace Bozoros.Compatibility;

using System;
using BepInEx;
using BepInEx.Bootstrap;
using HarmonyLib;
using WeatherRegistry.Patches;

[HarmonyPatch]
internal class WeatherRegistryCompatibility
{
    private const string GUID = "mrov.WeatherRegistry";

    private static bool? _enabled;
    /// <summary>
    /// Cached after the first check of BepInEx's loaded plugins.
    /// </summary>
    public static bool Enabled => _enabled ??= Chainloader.PluginInfos.ContainsKey(GUID);

    public static event Action? WeatherChangedButActually;

    [HarmonyPatch(typeof(SunAnimator), nameof(SunAnimator.OverrideSunAnimator))]
    [HarmonyPostfix]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining | System.Runtime.CompilerServices.MethodImplOptions.NoOptimization)]
    internal static void OverrideSunAnimatorPost(LevelWeatherType weatherType) {
        WeatherChangedButActually?.Invoke();
    }
}
