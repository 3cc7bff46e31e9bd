/*
 * Adds a Harmony prefix to PlayerControllerB.Discard_performed. When the player is in an animation
 * with a BellCrabAI that is attached and held by the local player, the prefix asks the server to
 * drop the crab instead. Returning false skips the original discard.
 */
using GameNetcodeStuff;
using HarmonyLib;
using System;
using UnityEngine;

namespace Surfaced.Patches
{
    [HarmonyPatch(typeof(PlayerControllerB))]
    internal static class PlayerControllerBPatches
    {
        [HarmonyPatch("Discard_performed")]
        [HarmonyPrefix]
        public static bool Discard_performed(PlayerControllerB __instance) {
            

            if (__instance.inAnimationWithEnemy != null && __instance.inAnimationWithEnemy is BellCrabAI) {
                BellCrabAI crab = __instance.inAnimationWithEnemy as BellCrabAI;
                if (crab.isAttached && crab.playerHoldingCrab != null && crab.playerHoldingCrab == GameNetworkManager.Instance.localPlayerController) {
                    // The index is the local player's slot in allPlayerScripts; IndexOf returns -1
                    // if the player is not in that array.
                    crab.DropCrabServerRpc(Array.IndexOf(StartOfRound.Instance.allPlayerScripts, GameNetworkManager.Instance.localPlayerController));
                    return false;
                }                
            }
            // In every other case the original discard runs unchanged.
            return true;
        }
    }
}
