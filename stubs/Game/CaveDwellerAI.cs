// Stand-in for the game's cave dweller enemy (its baby form).
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GameNetcodeStuff;
using UnityEngine;

public class CaveDwellerAI : EnemyAI
{
    public PlayerControllerB observingPlayer;
    public List<BabyPlayerMemory> playerMemory = new List<BabyPlayerMemory>();
    public float babyLoneliness = 1f;

    /// <summary>
    /// This baby update only lowers babyLoneliness for the observed player, while the game's baby
    /// has far more behaviour than that.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void BabyUpdate()
    {
        PlayerControllerB player = observingPlayer;
        int i;
        BabyPlayerMemory memory = null;
        if (player == null) return;
        for (i = 0; i < playerMemory.Count; i++)
        {
            if (playerMemory[i].player == player)
            {
                memory = playerMemory[i];
                break;
            }
        }
        if (memory == null) return;
        Debug.Log(string.Format("Following player, like meter: {0}; decreasing loneliness by {1} * Time.deltaTime", memory.likeMeter, Time.deltaTime * (0.07f / Mathf.Max(memory.likeMeter * 3f, 0.45f))));
        babyLoneliness = Mathf.Max(babyLoneliness - Time.deltaTime * (0.07f / Mathf.Max(memory.likeMeter * 3f, 0.45f)), 0f);
    }
}
