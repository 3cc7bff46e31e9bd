/*
 * After a gift box opening RPC runs, passes the opened box's network reference to
 * GiftSpawner.OpenCoal, but only when the present value is exactly 1 and a spawner has been
 * assigned.
 */
using Bozoros.Behaviours;
using HarmonyLib;
using Unity.Netcode;
using UnityEngine;

namespace Bozoros.Patches
{
    [HarmonyPatch(typeof(GiftBoxItem), "OpenGiftBoxClientRpc")]
    internal class OpenGiftPatch
    {
        public static GiftSpawner GiftSpawnerInstance { get; internal set; } = null!;

        [HarmonyPostfix]
        private static void CheckGiftCoal(NetworkObjectReference netObjectRef, int presentValue)
        {
            if (GiftSpawnerInstance == null || presentValue != 1) return;
            
            GiftSpawnerInstance?.OpenCoal(netObjectRef);
        }
    }
}
