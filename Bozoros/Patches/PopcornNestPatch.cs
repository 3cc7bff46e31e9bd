/*
 * Moves and renames the bee enemy and its hive on the Bozoros moon. Before Start, the host places
 * the bees at a random entry of the shared AvailableLocations list and removes that entry, so a
 * location is used at most once per filling of the list. After Start, each client renames the bee
 * and hive scan nodes. After SpawnHiveNearEnemy, the host warps the agent and moves the hive to
 * the bees. Relocation is skipped while Random is unset or the list is empty.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace Bozoros.Patches
{
    [HarmonyPatch]
    internal class PopcornNestPatch
    {
        public static List<Transform> AvailableLocations { get; internal set; } = new List<Transform>();
        public static System.Random? Random { get; internal set; }
        
        [HarmonyPatch(typeof(RedLocustBees), "Start")]
        [HarmonyPostfix]
        private static void RenameBees(RedLocustBees __instance, GrabbableObject ___hive)
        {
            if (!Plugin.OnBozoros) return;

            if (__instance.transform.GetChild(0)?.TryGetComponent(out ScanNodeProperties beesScanProperties) == true)
            {
                beesScanProperties.headerText = "Kernel Guardians";
            }

            if (___hive.transform.GetChild(0)?.TryGetComponent(out ScanNodeProperties nestScanProperties) == true)
            {
                nestScanProperties.headerText = "...Popcorn?";
            }
        }
        
        [HarmonyPatch(typeof(RedLocustBees), "Start")]
        [HarmonyPrefix]
        private static void RelocateBees(RedLocustBees __instance)
        {
            if (!Plugin.OnBozoros || !__instance.IsHost || Random == null || AvailableLocations.Count == 0) return;

            // The upper bound of Next is exclusive: with 3 locations it returns 0, 1 or 2, and
            // removing that index leaves 2 for the next bees.
            var locationIndex = Random.Next(0, AvailableLocations.Count);
            
            __instance.transform.position = AvailableLocations[locationIndex].position;
            __instance.SyncPositionToClients();
            AvailableLocations.RemoveAt(locationIndex);
        }
        
        [HarmonyPatch(typeof(RedLocustBees), "SpawnHiveNearEnemy")]
        [HarmonyPostfix]
        private static void RelocateNest(RedLocustBees __instance, GrabbableObject ___hive)
        {
            if (!Plugin.OnBozoros || !__instance.IsHost || ___hive == null) return;
            
            // Warp fails when the position can't be placed on the navmesh; the transform is then
            // moved to the agent's own position, and the hive stays where it spawned.
            if (!__instance.agent.Warp(__instance.transform.position))
            {
                Plugin.StaticLogger?.LogWarning("Could not relocate beehive agent!");
                __instance.transform.position = __instance.agent.nextPosition;
            }
            else
            {
                ___hive.transform.position = __instance.transform.position;
                // Sends the new position through the game's server RPC, so the bees' stored hive
                // position matches where the hive now is.
                __instance.SyncLastKnownHivePositionServerRpc(___hive.transform.position);
            }
        }
    }
}
