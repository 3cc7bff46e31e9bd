/*
 * Spawns scrap around the mod's furniture on the host as in-game hours pass. StartPatch records
 * the list indexes of the Hive and Gift items once StartOfRound starts. PreLevelPatch counts the
 * children of the Christmas tree before each level loads. HourPatch uses both to instantiate
 * network-spawned items at the trees. Every step sits in its own empty catch, so a missing scene
 * object (GameObject.Find returning null) only skips that step.
 */
using HarmonyLib;
using Unity.Netcode;
using UnityEngine;

public class HarmonyPatches
{
    /// <summary>
    /// Slot 0 holds the Hive index and slot 1 the Gift index; a slot stays 0 when its item is never
    /// found, so the first item in the list is spawned instead.
    /// </summary>
    private static int[] itemIndex = new int[2];
    private static int ornament;

    [HarmonyPostfix, HarmonyPatch(typeof(StartOfRound), "Start")]
    private static void StartPatch()
    {
        try
        {
            foreach (Item item in StartOfRound.Instance.allItemsList.itemsList)
            {
                if (item.itemName == "Hive")
                {
                    // Each branch rebuilds the array while keeping the other slot, so the order of
                    // the two items in the list does not matter.
                    itemIndex = new[]{StartOfRound.Instance.allItemsList.itemsList.IndexOf(item), itemIndex[1]};
                } else if (item.itemName == "Gift")
                {
                    itemIndex = new[]{itemIndex[0], StartOfRound.Instance.allItemsList.itemsList.IndexOf(item)};
                }
            }
        }
        catch{}
    }
    [HarmonyPrefix, HarmonyPatch(typeof(RoundManager), "LoadNewLevel")]
    private static void PreLevelPatch()
    {
        try
        {
            // Moves the parent of the ship entrance teleport under Environment/Teleports before
            // the level loads; if either object is absent the catch skips this and the ornament
            // count still runs.
            GameObject.Find("EntranceTeleportShip0").transform.parent.SetParent(GameObject.Find("Environment/Teleports").transform);
        }
        catch{}
        try
        {
            // Reset before counting so the value never carries over from the previous level; if
            // the tree is absent the catch leaves it at 0 and no gift can spawn.
            ornament = 0;
            foreach (Transform t in GameObject.Find("TreeXMAS0").transform)
            {
                ornament++;
            }
            // Example: 3 child transforms with the default influence of 8 give 24, used as the
            // percent threshold in HourPatch.
            ornament *= LorrolorUtilFurnitureConfig.xmasLootChance.Value;
        }
        catch{}
    }
    [HarmonyPostfix, HarmonyPatch(typeof(TimeOfDay), "OnHourChanged")]
    private static void HourPatch()
    {
        // Only the host spawns, since NetworkObject.Spawn replicates the item to clients.
        if (GameNetworkManager.Instance.isHostingGame)
        {

            try
            {
                foreach (Transform t in GameObject.Find("Tree0ItemSpawn").transform)
                {
                    // Integer Random.Range excludes its upper bound, so the roll is 0 to 98. The
                    // default chance of 2 passes on rolls 0 and 1, once per child spawn point per
                    // hour.
                    if(Random.Range(0, 99) < LorrolorUtilFurnitureConfig.treeLootChance.Value)
                    {
                        GameObject spawnedScrap = UnityEngine.Object.Instantiate(StartOfRound.Instance.allItemsList.itemsList[itemIndex[0]].spawnPrefab, t.position, t.rotation);
                        spawnedScrap.GetComponent<NetworkObject>().Spawn(destroyWithScene: false);
                        // The value is set after Spawn; the integer range gives 10 to 39.
                        spawnedScrap.GetComponent<GrabbableObject>().SetScrapValue(Random.Range(10, 40));
                    }
                }
            }
            catch{}
            try
            {
                foreach (Transform t in GameObject.Find("Tree1ItemSpawn").transform)
                {
                    if(Random.Range(0, 99) < LorrolorUtilFurnitureConfig.treeLootChance.Value)
                    {
                        GameObject spawnedScrap = UnityEngine.Object.Instantiate(StartOfRound.Instance.allItemsList.itemsList[itemIndex[0]].spawnPrefab, t.position, t.rotation);
                        spawnedScrap.GetComponent<NetworkObject>().Spawn(destroyWithScene: false);
                        spawnedScrap.GetComponent<GrabbableObject>().SetScrapValue(Random.Range(10, 40));
                    }
                }
            }
            catch{}
            try
            {
                if(Random.Range(0, 99) < ornament)
                {
                    GameObject spawnedScrap = UnityEngine.Object.Instantiate(StartOfRound.Instance.allItemsList.itemsList[itemIndex[1]].spawnPrefab, GameObject.Find("TreeXMAS0Spawn").transform.position, Quaternion.identity);
                    // The item has no parent, so this shifts its world position by up to 2 units
                    // on x and z.
                    spawnedScrap.transform.localPosition += new Vector3(Random.Range(-2f, 2f), 0, Random.Range(-2f, 2f));
                    spawnedScrap.GetComponent<NetworkObject>().Spawn(destroyWithScene: false);
                    spawnedScrap.GetComponent<GrabbableObject>().SetScrapValue(Random.Range(10, 30));
                }
            }
            catch{}
        }
    }

    
}
