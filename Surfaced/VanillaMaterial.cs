/*
 * Holds a material name and slot index, serializable by Unity.
 */
using UnityEngine;

namespace Surfaced
{
    [System.Serializable]
    public class VanillaMaterial
    {
        public string MaterialName;
        public int MaterialSlot;
    }
}
