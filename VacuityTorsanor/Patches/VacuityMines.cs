using BepInEx;
using BepInEx.Configuration;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

namespace VacuityTorsanor.Patches;

/// <summary>
/// Turns on a seed-driven subset of the landmine spawn points. It runs locally on each machine,
/// with no RPC.
/// </summary>
public class VacuityMines : NetworkBehaviour
{
    [Header("Landmines Settings")]
    [Space]
    public List<GameObject> landmines; //spawnpoints for enable/disable

    public int minActiveLandmines = 8; //100% min cap
    public int maxActiveLandmines = 17; //100% max cap

    public int mapSeed = 12345; //same as cutscene manager

    private void Start()
    {
        // Delayed by 3 seconds so StartOfRound has a map seed when the count is rolled.
        Invoke("ActivateRandomLandmines", 3f);
    }

    private void ActivateRandomLandmines()
    {
        //inito our current seed to the random
        mapSeed = StartOfRound.Instance.randomMapSeed;
        // Reseeds Unity's global Random, which also changes later Random calls elsewhere.
        Random.InitState(mapSeed);

        //random logic
        int activeCount = Random.Range(minActiveLandmines, maxActiveLandmines + 1);
        ShuffleLandmines(); //shuffle it your know...

        for (int i = 0; i < activeCount; i++)
        {
            // Caps at the list length if fewer spawn points exist than the rolled count.
            if (i < landmines.Count)
            {
                landmines[i].SetActive(true);
            }
        }

        //disabling unneeded landmines
        for (int i = activeCount; i < landmines.Count; i++)
        {
            landmines[i].SetActive(false);
        }
    }

    private void ShuffleLandmines()
    {
        for (int i = 0; i < landmines.Count; i++)
        {
            // Swap the current landmine with a random one from the remaining list
            int randomIndex = Random.Range(0, landmines.Count);
            GameObject temp = landmines[i];
            landmines[i] = landmines[randomIndex];
            landmines[randomIndex] = temp;
        }
    }
}
