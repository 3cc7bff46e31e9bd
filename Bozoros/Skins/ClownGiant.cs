/*
 * Forest Giant skin for the skin registry; the class describes the skin, and CreateSkinner returns
 * a new instance of it to apply the skin. Apply gives the scan node a random name from a shared
 * static list and a fixed subtitle. It then puts the clown material on three meshes and parents
 * hair and nose copies to a spine bone so they move with the animation. The static assets, list
 * and random source are set through internal setters; Remove leaves the enemy unchanged.
 */
using System;
using System.Collections.Generic;
using AntlerShed.SkinRegistry;
using Bozoros.Behaviours;
using UnityEngine;
using UnityEngine.Rendering;

namespace Bozoros.Skins
{
    internal class ClownGiant : Skin, Skinner
    {
        public string Label => "Clown Giant";
        public string Id => "PelbeRex.Bozoros.ClownGiant";
        public string EnemyId => "LethalCompany.ForestKeeper";
        /// <summary>
        /// Falls back to Unity's black texture when the bundle icon did not load.
        /// </summary>
        public Texture2D Icon => Plugin.BozorosIcon ?? Texture2D.blackTexture;
        public static List<string> ClownGiantNames { get; internal set; } = new List<string>();
        
        public static Material? ClownGiantMaterial { get; internal set; }
        public static GameObject? ClownHair { get; internal set; }
        public static GameObject? ClownNose { get; internal set; }
        public static System.Random? Random { get; internal set; }
        
        public Skinner CreateSkinner()
        {
            return new ClownGiant();
        }
        
         public void Apply(GameObject enemy)
        { 
            if (Random != null && ClownGiantNames.Count > 0 &&
                enemy.transform.GetChild(1)?.TryGetComponent(out ScanNodeProperties scanProperties) == true)
            {
                // Next(0, Count) always yields a valid index: with 18 names in the list it returns
                // 0 to 17.
                scanProperties.headerText = ClownGiantNames[Random!.Next(0, ClownGiantNames.Count)] ?? "";
                scanProperties.subText = "Clown Giant";
            }
            
            var fGiantContainer = enemy.transform.Find("FGiantModelContainer");

            // Only the first three children of the model container get the material; a child
            // without a skinned renderer is skipped.
            for (var i = 0; i < 3; i++)
            {
                if (fGiantContainer?.GetChild(i)?.TryGetComponent(out SkinnedMeshRenderer meshRenderer) == true)
                {
                    meshRenderer.material = ClownGiantMaterial;
                }
            }

            var hatParent = fGiantContainer?.Find("AnimContainer/metarig/spine/spine.003");
            
            GameObject.Instantiate(ClownHair, hatParent);
            GameObject.Instantiate(ClownNose, hatParent);
        }

        public void Remove(GameObject enemy)
        {
        }
    }
}
