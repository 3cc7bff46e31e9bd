// Stand-in for the content library's utilities: spawning a registered item by name on the server.
using System;
using SolidLib.Registry;
using Unity.Netcode;
using UnityEngine;

namespace SolidLib.Utils
{
    public class SolidLibUtils
    {
        public static SolidLibUtils Instance { get; } = new SolidLibUtils();

        /// <summary>Spawns the item registered under that name at the position; scrap gets a value in its item's range.</summary>
        public void SpawnItem(string itemName, Vector3 position, Action<GrabbableObject> onSpawned = null)
        {
            var item = Registries.ItemRegistry[itemName];
            var go = UnityEngine.Object.Instantiate(item.spawnPrefab, position, Quaternion.identity);
            var grabbable = go.GetComponent<GrabbableObject>();
            grabbable.itemProperties ??= item;
            go.GetComponent<NetworkObject>().Spawn();
            if (item.isScrap) grabbable.SetScrapValue(UnityEngine.Random.Range(item.minValue, item.maxValue + 1));
            onSpawned?.Invoke(grabbable);
        }
    }
}
