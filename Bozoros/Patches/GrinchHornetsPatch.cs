/*
 * After each ButlerBeesEnemyAI starts on the Bozoros moon, renames the scan node on its first
 * child; if that child has no scan node, nothing changes.
 */
using HarmonyLib;

namespace Bozoros.Patches
{
    [HarmonyPatch(typeof(ButlerBeesEnemyAI), "Start")]
    internal class GrinchHornetsPatch
    {
        [HarmonyPostfix]
        private static void ReplaceHornets(ButlerBeesEnemyAI __instance)
        {
            if (!Plugin.OnBozoros) return;
            
            if (__instance.transform.GetChild(0).TryGetComponent(out ScanNodeProperties scanProperties))
            {
                scanProperties.headerText = "Grinch Particles";
            }
        }
    }
}
