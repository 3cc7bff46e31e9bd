/*
 * Spore Lizard skin for the skin registry, serving as both the skin description and its skinner.
 * Apply labels the scan node on the second child with a random name from the shared list and a
 * fixed subtitle, then sets the puffer material on the body mesh found by path. The naming step is
 * skipped when the random source or the name list is missing, the material step when the mesh
 * isn't found, and Remove does nothing.
 */
using System;
using System.Collections.Generic;
using AntlerShed.SkinRegistry;
using Bozoros.Behaviours;
using UnityEngine;

namespace Bozoros.Skins
{
    internal class GoofyPuffer : Skin, Skinner
    {
        public string Label => "Goofy Puffer";
        public string Id => "PelbeRex.Bozoros.GoofyPuffer";
        public string EnemyId => "LethalCompany.SporeLizard";
        public Texture2D Icon => Plugin.BozorosIcon ?? Texture2D.blackTexture;
        public static List<string> GoofyPufferNames { get; internal set; } = new List<string>();
        public static Material? GoofyPufferMaterial { get; internal set; }
        public static System.Random? Random { get; internal set; }

        public Skinner CreateSkinner()
        {
            return new GoofyPuffer();
        }
    
        public void Apply(GameObject enemy)
        {
            if (Random != null && GoofyPufferNames.Count > 0 &&
                enemy.transform.GetChild(1)?.TryGetComponent(out ScanNodeProperties scanProperties) == true)
            {
                // The index from Next(0, Count) is always inside the list; with 29 names it ranges
                // from 0 to 28.
                scanProperties.headerText = GoofyPufferNames[Random!.Next(0, GoofyPufferNames.Count)] ?? "";
                scanProperties.subText = "Goofy Puffer";
            } 
            
            if (enemy.transform.Find("PufferModel/BezierCurve")?.TryGetComponent(out SkinnedMeshRenderer meshRenderer) == true)
            {
                meshRenderer.material = GoofyPufferMaterial;
            }
        }
    

        public void Remove(GameObject enemy)
        {
        }
    }
}
