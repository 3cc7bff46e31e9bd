/*
 * After the ship leaves, clears the level ambience and resets the OnBozoros flag set by the
 * level-loaded listener in Plugin, so the moon-specific patches stop acting.
 */
using HarmonyLib;

namespace Bozoros.Patches
{
    [HarmonyPatch(typeof(StartOfRound), "ShipHasLeft")]
    internal class LeavePatch
    {
        [HarmonyPostfix]
        private static void ShipLeavePost()
        {
            if (Plugin.OnBozoros)
            {
                SoundManager.Instance.currentLevelAmbience = null;
                Plugin.OnBozoros = false;
            }
        }
    }
}
