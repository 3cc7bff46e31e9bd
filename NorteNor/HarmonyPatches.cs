/*
 * Hooks two game methods with Harmony postfixes. After each in-game hour change, the host rolls
 * once per crop and may spawn a networked crop item at that crop's plot spawn point. When
 * GameNetworkManager starts, five of the plugin's unlockable prefabs are registered with Netcode
 * so they can be spawned over the network. The growth rolls read the percentage chances bound in
 * LorrolorCookedConfig, so SetupConfig must have run before the first hour change.
 */
using HarmonyLib;
using UnityEngine;
using NorteNor;
using Unity.Netcode;
using Random = UnityEngine.Random;

public class HarmonyPatches
{
    [HarmonyPostfix, HarmonyPatch(typeof(TimeOfDay), nameof(TimeOfDay.OnHourChanged))]
    private static void HourPatch()
    {
        // Only the host rolls and spawns crops, because NetworkObject.Spawn is a server-side call
        // and a roll on every client would multiply the crops.
        if (GameNetworkManager.Instance.isHostingGame) // Des vérifications good
        {
            // Each crop has its own try, so a plot whose spawn point GameObject.Find cannot locate
            // only skips that crop, and the other two still roll.
            try
            {
                // Random.Range(0, 100) over ints returns 0 to 99, so a config value of 10 gives a
                // 10% chance per hour, 0 never spawns, and 100 or more spawns every hour.
                if (Random.Range(0, 100) < LorrolorCookedConfig.carrotGrow.Value)
                {
                    GameObject carrotObject = UnityEngine.Object.Instantiate(NorteNor.Plugin.itemList.itemsList[1].spawnPrefab, GameObject.Find("PlotCarrot0Spawn").transform.position, new Quaternion(0, 0, 0, 0));
                    // Jitters the spawn by up to 0.3 units on X and Z so crops from successive
                    // hours don't land exactly on top of each other.
                    carrotObject.transform.localPosition += new Vector3(Random.Range(-0.3f, 0.3f), 0f, Random.Range(-0.3f, 0.3f));
                    carrotObject.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);
                    carrotObject.GetComponent<NetworkObject>().Spawn();
                    // Integer Random.Range excludes its maximum, so a carrot is worth 5 to 29.
                    carrotObject.GetComponent<GrabbableObject>().SetScrapValue(Random.Range(5, 30));
                }
            }
            catch
            { }

            try
            {
                if (Random.Range(0, 100) < LorrolorCookedConfig.potatoGrow.Value)
                {
                    GameObject potatoObject = UnityEngine.Object.Instantiate(NorteNor.Plugin.itemList.itemsList[5].spawnPrefab, GameObject.Find("PlotPotato0Spawn").transform.position, new Quaternion(0, 0, 0, 0));
                    potatoObject.transform.localPosition += new Vector3(Random.Range(-0.3f, 0.3f), 0f, Random.Range(-0.3f, 0.3f));
                    potatoObject.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);
                    potatoObject.GetComponent<NetworkObject>().Spawn();
                    // Potatoes are worth 5 to 24, since the maximum is exclusive.
                    potatoObject.GetComponent<GrabbableObject>().SetScrapValue(Random.Range(5, 25));
                }
            }
            catch
            { }

            try
            {
                if (Random.Range(0, 100) < LorrolorCookedConfig.wheatGrow.Value)
                {
                    GameObject wheatObject = UnityEngine.Object.Instantiate(NorteNor.Plugin.itemList.itemsList[6].spawnPrefab, GameObject.Find("PlotWheat0Spawn").transform.position, new Quaternion(0, 0, 0, 0));
                    wheatObject.transform.localPosition += new Vector3(Random.Range(-0.3f, 0.3f), 0f, Random.Range(-0.3f, 0.3f));
                    wheatObject.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);
                    wheatObject.GetComponent<NetworkObject>().Spawn();
                    // Wheat is worth 5 to 19, since the maximum is exclusive.
                    wheatObject.GetComponent<GrabbableObject>().SetScrapValue(Random.Range(5, 20));
                }
            }
            catch
            { }
        }
    }

    /// <summary>
    /// Netcode only spawns and syncs a NetworkObject whose prefab is in the NetworkManager's list.
    /// Any unlockable that has to exist over the network needs a line here, and only indices 0, 1,
    /// 3, 6 and 8 are added.
    /// </summary>
    [HarmonyPostfix, HarmonyPatch(typeof(GameNetworkManager), "Start")]
    private static void NetworkPatch(ref GameNetworkManager __instance)
    {
        __instance.GetComponent<NetworkManager>().AddNetworkPrefab(NorteNor.Plugin.unlockList.unlockables[0].prefabObject);
        __instance.GetComponent<NetworkManager>().AddNetworkPrefab(NorteNor.Plugin.unlockList.unlockables[1].prefabObject);
        __instance.GetComponent<NetworkManager>().AddNetworkPrefab(NorteNor.Plugin.unlockList.unlockables[3].prefabObject);
        __instance.GetComponent<NetworkManager>().AddNetworkPrefab(NorteNor.Plugin.unlockList.unlockables[6].prefabObject);
        __instance.GetComponent<NetworkManager>().AddNetworkPrefab(NorteNor.Plugin.unlockList.unlockables[8].prefabObject);
    }
}
