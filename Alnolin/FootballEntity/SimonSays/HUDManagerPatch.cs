/*
 * Creates the Simon Says UI once per HUD and flags chat sent by the local player for DontSpeak.
 */
using HarmonyLib;
using Alnolin.FootballEntity.SimonSays;
using UnityEngine;

namespace Alnolin.FootballEntity.SimonSays
{
    [HarmonyPatch(typeof(HUDManager))]
    internal class HUDManagerPatch
    {
        [HarmonyPatch("Awake")]
        [HarmonyPostfix, HarmonyWrapSafe]
        static void AwakePatch(HUDManager __instance)
        {
            // Unity's null check treats a destroyed UI as missing, so a new HUD gets a fresh copy.
            if (SSDisplayUI.Instance)
                return;

            var parent = __instance.typingIndicator.transform.parent;
            GameObject.Instantiate(Plugin.SSPrefab, parent);
        }
        [HarmonyPatch("AddTextToChatOnServer")]
        [HarmonyPostfix, HarmonyWrapSafe]
        static void AddTextToChatOnServerPatch(HUDManager __instance, int playerId)
        {
            // Only chat whose playerId matches the local player's client ID counts.
            if (__instance.localPlayer && (int)__instance.localPlayer.playerClientId == playerId)
            {
                Actions.DontSpeak.hasTexted = true;
            }
        }
    }
}
