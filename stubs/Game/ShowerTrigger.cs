// Stand-in for the game's shower, which washes spray paint off the players standing in it.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;

public class ShowerTrigger : NetworkBehaviour
{
    public List<GameObject> sprayDecals = new List<GameObject>();
    private int cleanDecalIndex;
    private List<PlayerControllerB> playersInShower = new List<PlayerControllerB>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update()
    {
        if (playersInShower.Count == 0) return;
        Debug.Log("Shower is running with players inside!");
        for (int d = 0; d < sprayDecals.Count; d++)
        {
            cleanDecalIndex = d;
            for (int i = 0; i < playersInShower.Count; i++)
            {
                if (sprayDecals[d].activeSelf && sprayDecals[d].transform.IsChildOf(playersInShower[i].transform))
                {
                    Debug.Log(string.Format("spray decal #{0} found as child of {1}", cleanDecalIndex, playersInShower[i]), this);
                    sprayDecals[d].SetActive(false);
                }
            }
        }
    }
}
