/*
 * Runs before GrabbableObject.Start for every item, but acts only on the Bozoros moon and only on
 * a KnifeItem whose item name matches "Kitchen knife" exactly; a null itemProperties fails that
 * comparison.
 */
using Bozoros.Skins;
using HarmonyLib;
using UnityEngine;

namespace Bozoros.Patches
{
    [HarmonyPatch(typeof(GrabbableObject), "Start")]
    internal class KnifeReplacePatch
    {
        [HarmonyPrefix]
        private static void ReplaceKnife(GrabbableObject __instance)
        {
            if (!Plugin.OnBozoros || !(__instance is KnifeItem) || 
                string.CompareOrdinal(__instance.itemProperties?.itemName, "Kitchen knife") != 0) return;

            // Mesh, material and scan header are swapped only when all three components are
            // present, with the scan node taken from the second child.
            if (__instance.TryGetComponent(out MeshFilter meshFilter) &&
                __instance.TryGetComponent(out MeshRenderer meshRenderer) &&
                __instance.transform.GetChild(1).TryGetComponent(out ScanNodeProperties scanProperties))
            {
                meshFilter.mesh = SantaButler.CandyCaneMesh;
                meshRenderer.material = SantaButler.CandyCaneMaterial;
                scanProperties.headerText = "Candy cane";
            }
        }
    }
}
