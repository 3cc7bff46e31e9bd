/*
 * Declares a Harmony patch class aimed at PlayerControllerB; it holds no patch methods.
 */
using GameNetcodeStuff;
using HarmonyLib;
using Unity.Netcode;
using UnityEngine;

namespace NorteNor
{
    [HarmonyPatch(typeof(PlayerControllerB))]
    public class HarmonyPatches
    {

    }
}
