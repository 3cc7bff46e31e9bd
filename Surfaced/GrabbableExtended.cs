using GameNetcodeStuff;
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using Unity.Netcode.Components;
using System.Diagnostics;

namespace Surfaced
{
	internal class GrabbableExtended : GrabbableObject
	{

        public override void Start()
        {
            base.Start();

            // The slot index is fixed at 1, so mainObjectRenderer needs at least two materials.
            string materialToReplace = "Material.003_0";
            int materialIndex = 1;

            var replacement = FindMaterialByName("Material.003");
            if (replacement != null)
            {
                // The materials getter returns a copy, so the edited array has to be assigned
                // back.
                var materials = mainObjectRenderer.materials;
                materials[materialIndex] = replacement;
                mainObjectRenderer.materials = materials;
            }
        }

        public Material FindMaterialByName(string materialName)
        {
            // Load all materials from Resources folder
            var loadedMaterials = Resources.LoadAll<Material>("");

            // Find the material whose name matches the given material name exactly
            foreach (var material in loadedMaterials)
            {
                if (material.name == materialName)
                {
                    return material;  // Return the first match found
                }
            }

            // If no material is found, return null

            UnityEngine.Debug.LogWarning($"Material '{materialName}' not found.");
            return null;
        }

        /// <summary>
        /// Calls to this are removed from builds that do not define DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        private void LogIfDebugBuild(string text)
        {
            Plugin.Logger.LogInfo(text);
        }
    }
}
