/*
 * Harmony postfix on the damage server RPC that records when the local player last hit someone,
 * and whom. HitPlayer and KillPlayer compare these static fields against their start times.
 */
using BepInEx;
using GameNetcodeStuff;
using HarmonyLib;
using Alnolin.FootballEntity.Language;
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using Action = System.Action;
using Random = UnityEngine.Random;

namespace Alnolin.FootballEntity.SimonSays.Actions;

[HarmonyPatch(typeof(PlayerControllerB))]
internal class PlayerControllerBPatch
{
    public static float lastHitTimestamp = 0;
    public static PlayerControllerB lastHitPlayer = null;

    [HarmonyPatch(nameof(PlayerControllerB.DamagePlayerFromOtherClientServerRpc))]
    [HarmonyWrapSafe]
    [HarmonyPostfix]
    private static void DamagePlayerPatch(ref PlayerControllerB __instance, int damageAmount, Vector3 hitDirection, int playerWhoHit)
    {
        // Only hits whose attacker id equals the local player's client id are stored;
        // lastHitTimestamp starts at 0 before any hit.
        if (GameNetworkManager.Instance && playerWhoHit == (int)GameNetworkManager.Instance.localPlayerController.playerClientId)
        {
            lastHitTimestamp = Time.time;
            lastHitPlayer = __instance;
        }
    }
}
