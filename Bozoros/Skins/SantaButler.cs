/*
 * Butler skin for the skin registry, serving as both the skin description and its skinner. Apply
 * renames the child called ScanNode with a random Santa name and sets the Santa material on the
 * first three meshes. It also turns the held knife into the candy cane, adds a hat copy under the
 * face bone and hides the broom. Remove leaves the enemy unchanged.
 */
using System;
using System.Collections.Generic;
using AntlerShed.SkinRegistry;
using Bozoros.Behaviours;
using Bozoros.Patches;
using UnityEngine;

namespace Bozoros.Skins
{
    internal class SantaButler : Skin, Skinner
    {
        public string Label => "Santa Butler";
        public string Id => "PelbeRex.Bozoros.SantaButler";
        public string EnemyId => "LethalCompany.Butler";
        public Texture2D Icon => Plugin.BozorosIcon ?? Texture2D.blackTexture;
        public static List<string> SantaButlerNames { get; internal set; } = new List<string>();
        /// <summary>
        /// Also read by KnifeReplacePatch, so kitchen knives on the moon and the knife this enemy
        /// carries look alike.
        /// </summary>
        public static Mesh? CandyCaneMesh { get; internal set; }
        public static Material? CandyCaneMaterial { get; internal set; }
        public static Material? SantaMaterial { get; internal set; }
        public static GameObject? SantaHat { get; internal set; }
        public static System.Random? Random { get; internal set; }

        public Skinner CreateSkinner()
        {
            return new SantaButler();
        }
    
        public void Apply(GameObject enemy)
        {
            if (Random != null && SantaButlerNames.Count > 0 &&
                enemy.transform.Find("ScanNode")!.TryGetComponent(out ScanNodeProperties scanProperties))
           {
               scanProperties.headerText = SantaButlerNames[Random!.Next(0, SantaButlerNames.Count)] ?? "";
           }
        
            var meshContainer = enemy.transform.Find("MeshContainer");
            
            for (var i = 0; i < 3; i++)
            {
                if (meshContainer?.GetChild(i)?.TryGetComponent(out SkinnedMeshRenderer meshRenderer) == true)
                {
                    meshRenderer.material = SantaMaterial;
                }
            }
        
            var knife = meshContainer?.Find("Rig 1/Arms/RightArm/upperRightArmContainer/upper_arm.R_target/Knife");
            
            // The knife is swapped only when both its mesh filter and its renderer exist, so the
            // mesh and the material always change together.
            if (knife?.TryGetComponent(out MeshFilter meshFilter) == true
                && knife.TryGetComponent(out MeshRenderer knifeRenderer))
            {
                meshFilter.mesh = CandyCaneMesh;
                knifeRenderer.material = CandyCaneMaterial;
            }
        
            var hatParent = meshContainer?.Find("metarig/spine/spine.001/NeckContainer/spine.004/face");
        
            // Parenting the hat to the face bone makes it follow the head animation.
            GameObject.Instantiate(SantaHat, hatParent);
            meshContainer?.Find("metarig/spine/Broom").gameObject.SetActive(false);
        }

        public void Remove(GameObject enemy)
        {
        }
    }
}
