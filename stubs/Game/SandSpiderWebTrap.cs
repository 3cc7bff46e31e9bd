// Stand-in for the game's spider web trap.
using System.Runtime.CompilerServices;
using GameNetcodeStuff;
using UnityEngine;

public class SandSpiderWebTrap : MonoBehaviour
{
    public PlayerControllerB currentTrappedPlayer;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PlayerLeaveWeb(PlayerControllerB playerScript)
    {
        Debug.Log("Player leave web called");
        if (currentTrappedPlayer == playerScript) currentTrappedPlayer = null;
    }
}
